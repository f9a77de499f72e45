/*
 * Crops a sprite vertically by VerticalCrop and shows it on a SpriteRenderer. Awake rebuilds the
 * sprite from the lower part of the source texture, using the pivot chosen from the alignment.
 * UpdateCropping replaces the sprite's mesh with a two-triangle quad whose top edge is set from
 * the crop and then assigns the sprite to the renderer. Property setters and OnValidate repeat the
 * cropping after every change.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.Branka
{
[Serializable]
public class CropSprite : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer;

    [SerializeField]
    private Sprite _sprite;
    [SerializeField]
    private bool _inverted;
    [SerializeField]
    private SpriteAlignment _alignement = SpriteAlignment.TopLeft;

    /// <summary>
    /// Quad corners for OverrideGeometry; UpdateCropping rewrites the X of the right pair
    /// (indices 1 and 3) and the Y of the top pair (indices 2 and 3).
    /// </summary>
    private readonly Vector2[] _vertices =
    {
        new Vector2(0, 0),
        new Vector2(1, 0),
        new Vector2(0, 1),
        new Vector2(1, 1)
    };
    /// <summary>
    /// Two triangles, (0,1,2) and (2,1,3), that share an edge and cover the quad.
    /// </summary>
    private readonly ushort[] _indices = { 0, 1, 2, 2, 1, 3 };
    /// <summary>
    /// Not serialized, so Awake uses the pivot set by the last UpdatePivot call on this instance,
    /// or (0,0) if none ran.
    /// </summary>
    private Vector2 _pivot = new Vector2();

    [Range(0f, 1f)]
    public float VerticalCrop = 1;

    public Sprite Sprite { get { return _sprite; } set { _sprite = value; UpdateCropping(); } }
    public SpriteAlignment Alignement { get { return _alignement; } set { _alignement = value;  UpdatePivot(); UpdateCropping(); } }
    public bool Inverted { get { return _inverted; } set { _inverted = value; UpdateCropping(); } }

    private void Awake()
    {
        var tex = _sprite.texture;
        UpdatePivot();
        // The rect starts at texture row 0 and takes VerticalCrop of the height; for example, a
        // 200-pixel texture at crop 0.5 keeps rows 0 to 100. Assigning through the property also
        // runs UpdateCropping. A missing _sprite throws here.
        Sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height*VerticalCrop)
            , _pivot);
    }

    private void UpdatePivot()
    {
        switch (_alignement)
        {
            case SpriteAlignment.TopLeft:
                _pivot = new Vector2(0f, 1f);
                break;
            case SpriteAlignment.TopCenter:
                _pivot = new Vector2(0.5f, 1f);
                break;
            case SpriteAlignment.TopRight:
                _pivot = new Vector2(1f, 1f);
                break;
            case SpriteAlignment.LeftCenter:
                _pivot = new Vector2(0f, 0.5f);
                break;
            case SpriteAlignment.Center:
                _pivot = new Vector2(0.5f, 0.5f);
                break;
            case SpriteAlignment.RightCenter:
                _pivot = new Vector2(1f, 0.5f);
                break;
            case SpriteAlignment.BottomLeft:
                _pivot = new Vector2(0f, 0f);
                break;
            case SpriteAlignment.BottomCenter:
                _pivot = new Vector2(0.5f, 0f);
                break;
            case SpriteAlignment.BottomRight:
                _pivot = new Vector2(1f, 0f);
                break;
        }
    }

    private void UpdateCropping()
    {
        if (Sprite != null)
        {
            var rect = Sprite.rect;
            // Both top vertices get the same Y, so the top edge stays level while the bottom pair
            // stays at 0.
            _vertices[1].x = _vertices[3].x = rect.width;
            _vertices[2].y = _vertices[3].y = rect.height;
            Sprite.OverrideGeometry(_vertices, _indices);

            // The renderer is assigned only when it shows a different sprite.
            if (SpriteRenderer != null && SpriteRenderer.sprite != Sprite)
            {
                SpriteRenderer.sprite = Sprite;
            }
        }
    }

    /// <summary>
    /// Called by the editor after inspector changes; sets the pivot before cropping so both follow
    /// the new values.
    /// </summary>
    public void OnValidate()
    {
        UpdatePivot();
        UpdateCropping();
    }
}
}
