/*
 * Covers the rectangle Dimensions with a grid of child GameObjects that each copy this object's
 * sprite, then hides the original renderer. ResetTiles builds the grid. It runs on enable when
 * ResetTilesOnEnable is set, or from the inspector button. It always calls Clear first, so tiles
 * never pile up. OnDisable destroys the tiles and drops the cached renderer, sprite and transform,
 * so the next ResetTiles reads them again. _tiles is serialized but hidden in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using DorlaVia.EditorUtils.EditorAtributes;

namespace Assets.Scripts
{
    /// <summary>
    /// Required component sprite renderer
    /// Used in a WindowView for a background, example:
    /// using sprite DarkPopUpBG 
    /// Dimensions.Width --> 1: 
    /// toggle btn ResetTiles
    /// it will create an copy BG to fit the Rect dimension.
    /// INVERTED Y: It will  moves down the bg
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class RepeatSpriteRect : MonoBehaviour
    {
        [SerializeField]
        [HideInInspector]
        private GameObject[] _tiles;
        private Transform _transform;
        private SpriteRenderer _spriteRenderer;
        private Sprite _sprite;

        public bool InvertedY;
        public Rect Dimensions = new Rect();
        public bool ResetTilesOnEnable = true;

        /// <summary>
        /// Calls GetComponent on every read, separate from the cached _spriteRenderer field.
        /// </summary>
        public SpriteRenderer SpriteRenderer { get { return GetComponent<SpriteRenderer>(); } }

        void OnEnable()
        {
            if (ResetTilesOnEnable)
            {
                ResetTiles();

            }
        }

        void OnDisable()
        {
            Clear();
            // Clearing the caches makes the next ResetTiles pick up a sprite or renderer that
            // changed while the object was disabled.
            _spriteRenderer = null;
            _sprite = null;
            _transform = null;

        }

        [ShowAsButton]
        public void ResetTiles()
        {
            if (_spriteRenderer == null) { _spriteRenderer = GetComponent<SpriteRenderer>(); };
            if (_sprite == null) { _sprite = _spriteRenderer.sprite; } ;
            if (_transform == null) { _transform = GetComponent<Transform>(); }

            float spriteWidth = _sprite.bounds.size.x;
            float spriteHeight = _sprite.bounds.size.y;

            // The +1 covers a partial tile. For example, a width of 5 with a sprite 2 wide gives
            // (int)2.5 + 1 = 3 columns, covering 6. An exact fit such as 4/2 still adds an extra
            // column: 3.
            int width = (int)(Dimensions.width / spriteWidth) + 1;
            int height = (int)(Dimensions.height / spriteHeight) + 1;
            int numberOfTiles = height * width;

            // This is the full grid height, used to shift every row down when InvertedY is set.
            float repeatHeight = height * spriteHeight;

            Clear();

            _tiles = new GameObject[numberOfTiles];

            // A single template receives the sprite, sorting layer, order and color, and is then
            // cloned for every cell. It is destroyed after the loop.
            GameObject tmpTile = new GameObject("TileSprite");
            SpriteRenderer tileRenderer = tmpTile.AddComponent<SpriteRenderer>();
            tileRenderer.sprite = _spriteRenderer.sprite;
            tileRenderer.sortingLayerID = _spriteRenderer.sortingLayerID;
            tileRenderer.sortingOrder = _spriteRenderer.sortingOrder;
            tileRenderer.color = _spriteRenderer.color;

            GameObject tile;
            Transform tilleTransform;
            Vector3 position;
            position = new Vector3();
            int counter = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    tile = Instantiate(tmpTile);
                    _tiles[counter] = tile;
                    tilleTransform = tile.transform;
                    // Rows start one sprite height above Dimensions.y. For example, with y = 0,
                    // spriteHeight = 2 and 3 rows, the rows sit at 2, 4 and 6; InvertedY subtracts
                    // 6, giving -4, -2 and 0.
                    position.Set(Dimensions.x + spriteWidth * j, Dimensions.y + spriteHeight * i + spriteHeight, 0.0f);

                    if (InvertedY)
                    {
                        position.y -= repeatHeight;
                    }
                    // The parent is set before localPosition, so positions are relative to this
                    // object.
                    tilleTransform.parent = _transform;
                    tilleTransform.localPosition = position;
                    counter++;
                }
            }
            tmpTile.SetActive(false);
            if (Application.isPlaying) { Destroy(tmpTile); } else { DestroyImmediate(tmpTile); }
            // The original renderer stays disabled even after Clear or OnDisable; only the tiles
            // draw.
            _spriteRenderer.enabled = false;

        }

        [ShowAsButton]
        public void Clear()
        {
            // Unity's Destroy takes effect at the end of the frame, so in play mode the old tiles
            // can still exist for the rest of the current frame.
            if(_tiles != null)
            {
                for (int i = 0; i < _tiles.Length; i++)
                {
                    if (Application.isPlaying) { Destroy(_tiles[i]); } else { DestroyImmediate(_tiles[i]); }
                }

            }
            _tiles = null;
        }
    }
}
