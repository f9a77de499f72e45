/*
 * Scales a goal graphic's visible height from a ratio between 0 and 1. The ratio is clamped,
 * mapped linearly between MinHeight and MaxHeight, and the result positions and sizes the front
 * and back masks, moves the arrow and widens the shadow. Awake caches the mask and arrow rect
 * transforms and then applies the inverted flag by mirroring X scales. UpdateGraphic moves the
 * masks and the arrow only through those cached transforms, so a redraw before Awake resizes the
 * masks and shadow but leaves their positions alone. The arrow sprite and the animator triggers
 * give separate green or red feedback.
 */
using System;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Objects.Branka
{
public class BrankaUIController : MonoBehaviour
{
    /// <summary>
    /// Read once in Awake and kept in step by SetInverted; when true, the root and the masks and
    /// images get an X scale of -1.
    /// </summary>
    public bool IsInverted;
    /// <summary>
    /// Added to the computed height for both mask positions and both mask heights.
    /// </summary>
    public float OffsetGraphicTop = 27;
    /// <summary>
    /// Added to the front mask height and subtracted from the back mask height, so the front mask
    /// is twice this value taller than the back one.
    /// </summary>
    public float OffsetBackFrontVertical = 13;
    public float MaxHeight = 295;
    public float MinHeight;
    public float MinShadowScale = 0.8f;
    public float MaxShadowScale = 1.3f;

    /// <summary>
    /// Inspector edits change only this field; the graphic is redrawn only through the HeightRatio
    /// setter, which also clamps.
    /// </summary>
    [SerializeField, Range(0, 1), Space(10)]
    private float _heightRatio = 1;

    [Header("Mask")]
    public RectMask2D FrontMask;
    public RectMask2D BackMask;

    [Header("Image (Under Mask)")]
    public Image FrontImage;
    public Image BackImage;

    [Header("Arrow")]
    public Image ArrowImage;
    public Sprite GreenArrowImage;
    public Sprite RedArrowImage;

    [Header("Shadow")]
    public RectTransform ShadowTransform;

    private RectTransform _frontRectTransform;
    private RectTransform _backRectTransform;
    private RectTransform _arrowTransform;


    private Animator _brankaAnimator;


    /// <summary>
    /// Assigning clamps the value to 0..1 and redraws immediately.
    /// </summary>
    public float HeightRatio { get { return _heightRatio; } set { SetHeightRatio(value); } }

    private void Awake()
    {
        _brankaAnimator = GetComponent<Animator>();

        if (FrontMask)
            _frontRectTransform = FrontMask.rectTransform;
        if (BackMask)
            _backRectTransform = BackMask.rectTransform;
        if (ArrowImage)
            _arrowTransform = ArrowImage.rectTransform;

        // Runs after the transforms are cached so the masks are mirrored as well as the root.
        SetInverted(IsInverted);
    }

    public void SetArrowColor(bool isGreen)
    {
        if (ArrowImage != null)
        {
            if (isGreen) ArrowImage.sprite = GreenArrowImage;
            else ArrowImage.sprite = RedArrowImage;
        }
    }

    public void BlinkRed()
    {
        // Needs a trigger named "red" in the animator controller; nothing happens without an
        // Animator.
        if (_brankaAnimator != null) _brankaAnimator.SetTrigger("red");
    }

    public void BlinkGreen()
    {
        if (_brankaAnimator != null) _brankaAnimator.SetTrigger("green");
    }

    [ShowAsButton("Set max height to sprite height minus OffsetGraphicTop and OffsetBackFrontVertical")]
    public void SetMaxHeightToSpriteHeight()
    {
        // Example: a sprite 335 pixels high with offsets 27 and 13 gives 335 - 40 = 295. This
        // throws if FrontImage or its sprite is missing.
        MaxHeight = FrontImage.sprite.rect.height - (OffsetGraphicTop + OffsetBackFrontVertical);
        UpdateGraphic();
    }

    public void SetInverted(bool inverted)
    {
        // Sets X scale to exactly -1 or 1, so any earlier X magnitude on these transforms is
        // replaced.
        var scale = inverted ? -1 : 1;
        transform.localScale = transform.localScale.WithX(scale);

        if (_frontRectTransform)
            _frontRectTransform.localScale = _frontRectTransform.localScale.WithX(scale);
        if (_backRectTransform)
            _backRectTransform.localScale = _backRectTransform.localScale.WithX(scale);
        if (FrontImage)
            FrontImage.rectTransform.localScale = FrontImage.rectTransform.localScale.WithX(scale);
        if (BackImage)
            BackImage.rectTransform.localScale = BackImage.rectTransform.localScale.WithX(scale);

        IsInverted = inverted;
    }

    private void SetHeightRatio(float value)
    {
        // Example: 1.4 becomes 1 and -0.2 becomes 0, so the height never goes past MaxHeight or
        // below MinHeight.
        if (value < 0)
        {
            value = 0;
        } else if (value > 1)
        {
            value = 1;
        }

        _heightRatio = value;

        UpdateGraphic();
    }

    private void UpdateGraphic()
    {
        // Example with MinHeight 0, MaxHeight 295 and ratio 0.5: size 147.5, mask Y 174.5, front
        // mask height 187.5, back mask height 161.5, arrow Y 147.5.
        float calculatedSize = MinHeight + (MaxHeight - MinHeight) * _heightRatio;

        if (_frontRectTransform != null)
        {
            _frontRectTransform.anchoredPosition =
                _frontRectTransform.anchoredPosition.WithY(calculatedSize + OffsetGraphicTop);
        }

        if (_backRectTransform != null)
        {
            _backRectTransform.anchoredPosition =
                _backRectTransform.anchoredPosition.WithY(calculatedSize + OffsetGraphicTop);
        }

        if (FrontMask != null)
        {
            FrontMask.rectTransform.sizeDelta = FrontMask.rectTransform.sizeDelta.WithY(
                calculatedSize + OffsetGraphicTop + OffsetBackFrontVertical);
        }

        if (BackMask != null)
        {
            BackMask.rectTransform.sizeDelta = BackMask.rectTransform.sizeDelta.WithY(
                calculatedSize + OffsetGraphicTop - OffsetBackFrontVertical);
        }

        if (ShadowTransform != null)
        {
            // Example: ratio 0.5 gives 0.8 + 0.5 * 0.5 = 1.05; only X is scaled.
            ShadowTransform.localScale = ShadowTransform.localScale.WithX(
                MinShadowScale + (MaxShadowScale - MinShadowScale) * _heightRatio);
        }

        if (_arrowTransform != null)
        {
            _arrowTransform.anchoredPosition = _arrowTransform.anchoredPosition.WithY(calculatedSize);
        }
    }
}
}
