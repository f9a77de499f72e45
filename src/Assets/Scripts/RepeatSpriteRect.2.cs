/*
 * Tiles this object's sprite across the Dimensions rectangle by creating one child GameObject per
 * grid cell, then hides the original renderer. OnEnable rebuilds the grid when ResetTilesOnEnable
 * is set, and OnDisable destroys the tiles and drops the cached references. ResetTiles and Clear
 * also run from editor buttons, so destruction switches to DestroyImmediate outside play mode.
 */
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.EditorUtils.EditorAtributes;

namespace Assets.Scripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RepeatSpriteRect : MonoBehaviour
    {
        #region public fields
        /// <summary>
        /// the sprite origin will be top-left
        /// </summary>
        public bool InvertedY;
        /// <summary>
        /// Rectangle in local space: x and y are the grid origin; width and height are the area to
        /// cover.
        /// </summary>
        public Rect Dimensions = new Rect();
        /// <summary>
        /// reset the grid on enable by invoking ResetTiles()
        /// </summary>
        public bool ResetTilesOnEnable = true;
        #endregion

        #region private fields
        /// <summary>
        /// Serialized, so the tile references persist with the object and Clear can still find
        /// tiles built in the editor.
        /// </summary>
        [SerializeField, HideInInspector]
        private GameObject[] _tiles;
        private Transform _transform;
        private SpriteRenderer _spriteRenderer;
        private Sprite _sprite;
        #endregion

        #region properties
        /// <summary>
        /// Looks up the component on every access instead of using the cached field.
        /// </summary>
        public SpriteRenderer SpriteRenderer
        {
            get { return GetComponent<SpriteRenderer>(); }
        }
        #endregion

        #region methods
        #region private methods
        private void OnEnable()
        {
            if (ResetTilesOnEnable)
            {
                ResetTiles();
            }
        }

        private void OnDisable()
        {
            Clear();
            // Clearing the caches makes the next ResetTiles reread the renderer and sprite.
            _spriteRenderer = null;
            _sprite = null;
            _transform = null;
        }
        #endregion

        #region public methods
        [ShowAsButton]
        public void ResetTiles()
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_sprite == null)
            {
                _sprite = _spriteRenderer.sprite;
            }

            if (_transform == null)
            {
                _transform = GetComponent<Transform>();
            }

            float sprWidth = _sprite.bounds.size.x;
            float sprHeight = _sprite.bounds.size.y;

            // The added column always overshoots the area: width 5 with a sprite 2 wide gives 3
            // columns covering 6, and width 4 also gives 3 columns.
            int sprCountInRowWidth = (int)(Dimensions.width / sprWidth) + 1;
            int sprCountHeight = (int)(Dimensions.height / sprHeight) + 1;
            
            int totalSprInRectCount = (sprCountHeight * sprCountInRowWidth);

            // Height of the whole grid, used to shift every row when InvertedY is set.
            float totalYOffset = (sprCountHeight * sprHeight);
            Clear();
            _tiles = new GameObject[totalSprInRectCount];

            // Template carrying the sprite, sorting and color; each tile is cloned from it, and it
            // is destroyed once the grid is built.
            var tile = new GameObject("TileSprite");
            var spriteRenderer = tile.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = _spriteRenderer.sprite;
            spriteRenderer.sortingLayerID = _spriteRenderer.sortingLayerID;
            spriteRenderer.sortingOrder = _spriteRenderer.sortingOrder;

            spriteRenderer.color = _spriteRenderer.color;

            GameObject tileObj;
            Transform tileTransform;
            Vector3 objLocalPos;
            objLocalPos = new Vector3();

            int index = 0;
            for (int yI = 0; yI < sprCountHeight; yI++)
            {
                for (int xI = 0; xI < sprCountInRowWidth; xI++)
                {
                    tileObj = Instantiate(tile);
                    _tiles[index] = tileObj;

                    tileTransform = tileObj.transform;
                    // Rows sit one sprite height above their index. With InvertedY the whole grid
                    // moves down by its height; for example, height 1 and 3 rows at y = 0 go from
                    // 1, 2, 3 to -2, -1, 0.
                    objLocalPos.Set((Dimensions.x + sprWidth * xI), (Dimensions.y + sprHeight * yI) + sprHeight, 0);
                    if (InvertedY)
                    {
                        objLocalPos.y -= totalYOffset;
                    }
                    // The parent is set before localPosition, so the position is read relative to
                    // this transform.
                    tileTransform.parent = _transform;
                    tileTransform.localPosition = objLocalPos;
                    index++;
                }
            }

            tile.SetActive(false);
            // Unity disallows Destroy outside play mode, hence DestroyImmediate in the editor.
            if (Application.isPlaying) { Destroy(tile); } else { DestroyImmediate(tile); }
            // Hidden so that only the tiles draw; Clear does not turn it back on.
            _spriteRenderer.enabled = false;
        }
        

        [ShowAsButton]
        public void Clear()
        {
            //destroy old
            if (_tiles != null)
            {
                for (int i = 0; i < _tiles.Length; i++)
                {
                    if (Application.isPlaying) { Destroy(_tiles[i]); } else { DestroyImmediate(_tiles[i]); }
                }
            }
            _tiles = null;
        }
        #endregion
        #endregion
    }
}
