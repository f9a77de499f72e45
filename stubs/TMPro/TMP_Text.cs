// Stand-in for TextMeshPro (namespace TMPro), as state: TMP_Text with TextMeshProUGUI and TextMeshPro
// (text, colour, size, alignment, style, wrapping, margins; SetText with the package's {0} number
// formatting; a text info with the character and line counts of the text without its rich-text tags),
// font and sprite assets, and the enums the callers name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Stubs.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        TopJustified = 264,
        TopFlush = 272,
        TopGeoAligned = 288,
        Left = 513,
        Center = 514,
        Right = 516,
        Justified = 520,
        Flush = 528,
        CenterGeoAligned = 544,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028,
        BottomJustified = 1032,
        BottomFlush = 1040,
        BottomGeoAligned = 1056,
        BaselineLeft = 2049,
        Baseline = 2050,
        BaselineRight = 2052,
        BaselineJustified = 2056,
        BaselineFlush = 2064,
        BaselineGeoAligned = 2080,
        MidlineLeft = 4097,
        Midline = 4098,
        MidlineRight = 4100,
        MidlineJustified = 4104,
        MidlineFlush = 4112,
        MidlineGeoAligned = 4128,
        CaplineLeft = 8193,
        Capline = 8194,
        CaplineRight = 8196,
        CaplineJustified = 8200,
        CaplineFlush = 8208,
        CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Justified = 8,
        Flush = 16,
        Geometry = 32
    }

    public enum VerticalAlignmentOptions
    {
        Top = 256,
        Middle = 512,
        Bottom = 1024,
        Baseline = 2048,
        Geometry = 4096,
        Capline = 8192
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512
    }

    public enum FontWeight
    {
        Thin = 100,
        ExtraLight = 200,
        Light = 300,
        Regular = 400,
        Medium = 500,
        SemiBold = 600,
        Bold = 700,
        Heavy = 800,
        Black = 900
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }

    public enum TextWrappingModes
    {
        NoWrap = 0,
        Normal = 1,
        PreserveWhitespace = 2,
        PreserveWhitespaceNoWrap = 3
    }

    public enum TextRenderFlags
    {
        DontRender = 0,
        Render = 255
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0,
        Vertices = 1,
        Uv0 = 2,
        Uv2 = 4,
        Uv4 = 8,
        Colors32 = 16,
        All = 255
    }

    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public abstract class TMP_Asset : ScriptableObject, IBlankAsset
    {
        public int hashCode { get; set; }
        public Material material { get; set; }
        public int materialHashCode { get; set; }
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>();

        public bool HasCharacter(char character) => true;
        public bool HasCharacters(string text) => true;
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public Texture spriteSheet { get; set; }
        public List<TMP_SpriteAsset> fallbackSpriteAssets { get; set; } = new List<TMP_SpriteAsset>();
    }

    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft = Color.white;
        public Color topRight = Color.white;
        public Color bottomLeft = Color.white;
        public Color bottomRight = Color.white;
    }

    public class TMP_StyleSheet : ScriptableObject
    {
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public int materialReferenceIndex;
        public int vertexIndex;
        public Color32 color;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float width;
        public float lineHeight;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }

    public struct TMP_LinkInfo
    {
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string _id;
        internal string _text;

        public string GetLinkID() => _id ?? "";
        public string GetLinkText() => _text ?? "";
    }

    public class TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices = new Vector3[0];
        public Color32[] colors32 = new Color32[0];
        public Vector2[] uvs0 = new Vector2[0];
    }

    /// <summary>What the text holds once its rich-text tags are removed: characters, lines, words, links.</summary>
    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public int materialCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo() };

        public TMP_TextInfo()
        {
        }

        public TMP_TextInfo(TMP_Text textComponent)
        {
            this.textComponent = textComponent;
        }

        public void ClearMeshInfo(bool updateMesh)
        {
        }

        public void ClearAllMeshInfo()
        {
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Tags = new Regex("<[^<>]*>", RegexOptions.Compiled);
        private static readonly Regex Links = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Compiled);

        [TextArea(5, 10)] [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected FontWeight m_fontWeight = FontWeight.Regular;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_wordSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_paragraphSpacing;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_maxVisibleLines = 99999;
        [SerializeField] protected int m_pageToDisplay = 1;
        [SerializeField] protected bool m_enableVertexGradient;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;
        [SerializeField] protected bool m_parseCtrlCharacters = true;
        [SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
        [SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] protected float m_outlineWidth;
        private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value ?? "";
                havePropertiesChanged = true;
            }
        }

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontSharedMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public virtual Material fontMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public virtual Material[] fontSharedMaterials { get => new[] { m_sharedMaterial }; set => m_sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        public virtual Material[] fontMaterials { get => fontSharedMaterials; set => fontSharedMaterials = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public FontWeight fontWeight { get => m_fontWeight; set => m_fontWeight = value; }
        public bool isUsingBold => (m_fontStyle & FontStyles.Bold) != 0;
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF);
            set => m_textAlignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF00) | (int)value);
        }

        public VerticalAlignmentOptions verticalAlignment
        {
            get => (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00);
            set => m_textAlignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF) | (int)value);
        }

        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }

        public TextWrappingModes textWrappingMode
        {
            get => m_enableWordWrapping ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
            set => m_enableWordWrapping = value == TextWrappingModes.Normal || value == TextWrappingModes.PreserveWhitespace;
        }

        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public Vector4 margin { get => m_margin; set => m_margin = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float wordSpacing { get => m_wordSpacing; set => m_wordSpacing = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public float paragraphSpacing { get => m_paragraphSpacing; set => m_paragraphSpacing = value; }
        public bool isRightToLeftText { get => m_isRightToLeft; set => m_isRightToLeft = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public int maxVisibleLines { get => m_maxVisibleLines; set => m_maxVisibleLines = value; }
        public int maxVisibleWords { get; set; } = 99999;
        public int firstVisibleCharacter { get; set; }
        public int pageToDisplay { get => m_pageToDisplay; set => m_pageToDisplay = value; }
        public bool enableVertexGradient { get => m_enableVertexGradient; set => m_enableVertexGradient = value; }
        public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);
        public TMP_ColorGradient colorGradientPreset { get; set; }
        public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set => m_parseCtrlCharacters = value; }
        public Color32 faceColor { get => m_faceColor; set => m_faceColor = value; }
        public Color32 outlineColor { get => m_outlineColor; set => m_outlineColor = value; }
        public float outlineWidth { get => m_outlineWidth; set => m_outlineWidth = value; }
        public bool autoSizeTextContainer { get; set; }
        public bool havePropertiesChanged { get; set; }
        public bool isVolumetricText { get; set; }
        public bool extraPadding { get; set; }
        public bool ignoreVisibility { get; set; }
        public bool isOverlay { get; set; }
        public bool useMaxVisibleDescender { get; set; } = true;
        public TextRenderFlags renderMode { get; set; } = TextRenderFlags.Render;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public TMP_Text linkedTextComponent { get; set; }
        public bool isLinkedTextComponent => false;
        public Bounds bounds => new Bounds(transform.position, new Vector3(preferredWidth, preferredHeight, 0f));
        public Bounds textBounds => bounds;

        /// <summary>A rough measure: visible characters of the longest line times half the font size.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in GetParsedText().Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * m_fontSize * 0.5f + m_margin.x + m_margin.z;
            }
        }

        public float preferredHeight => Math.Max(1, textInfo.lineCount) * m_fontSize * 1.2f + m_margin.y + m_margin.w;
        public float renderedWidth => preferredWidth;
        public float renderedHeight => preferredHeight;
        public float flexibleWidth => -1f;
        public float flexibleHeight => -1f;
        public float minWidth => 0f;
        public float minHeight => 0f;

        public bool isTextOverflowing
        {
            get
            {
                var rt = rectTransform;
                return rt != null && (preferredWidth > rt.rect.width && !m_enableWordWrapping || preferredHeight > rt.rect.height);
            }
        }

        public int firstOverflowCharacterIndex => -1;
        public bool isTextTruncated => false;

        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || havePropertiesChanged)
                {
                    _textInfo = BuildTextInfo();
                    havePropertiesChanged = false;
                }
                return _textInfo;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, float arg0)
        {
            text = FormatNumbers(sourceText, arg0);
        }

        public void SetText(string sourceText, float arg0, float arg1)
        {
            text = FormatNumbers(sourceText, arg0, arg1);
        }

        public void SetText(string sourceText, float arg0, float arg1, float arg2)
        {
            text = FormatNumbers(sourceText, arg0, arg1, arg2);
        }

        public void SetText(StringBuilder sourceText)
        {
            text = sourceText?.ToString();
        }

        public void SetText(char[] sourceText)
        {
            text = sourceText == null ? "" : new string(sourceText);
        }

        public void SetCharArray(char[] sourceText)
        {
            SetText(sourceText);
        }

        /// <summary>The package's SetText number placeholders: {0}, {1}, {2}, optionally with ":N" decimals.</summary>
        private static string FormatNumbers(string source, params float[] args)
        {
            if (source == null)
            {
                return "";
            }
            return Regex.Replace(source, @"\{(\d)(?::(\d+))?\}", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                if (i >= args.Length)
                {
                    return m.Value;
                }
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                return args[i].ToString("F" + decimals, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>The text without rich-text tags.</summary>
        public string GetParsedText()
        {
            var t = m_text ?? "";
            return m_isRichText ? Tags.Replace(t, "") : t;
        }

        public void ForceMeshUpdate()
        {
            havePropertiesChanged = true;
        }

        public void ForceMeshUpdate(bool ignoreActiveState)
        {
            havePropertiesChanged = true;
        }

        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing)
        {
            havePropertiesChanged = true;
        }

        public void UpdateMeshPadding()
        {
        }

        public void UpdateVertexData()
        {
        }

        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        public void UpdateGeometry(Mesh mesh, int index)
        {
        }

        public void ClearMesh()
        {
        }

        public void Rebuild()
        {
        }

        public Vector2 GetPreferredValues()
        {
            return new Vector2(preferredWidth, preferredHeight);
        }

        public Vector2 GetPreferredValues(float width, float height)
        {
            return GetPreferredValues();
        }

        public Vector2 GetPreferredValues(string text)
        {
            var old = m_text;
            m_text = text ?? "";
            var v = new Vector2(preferredWidth, Math.Max(1, m_text.Split('\n').Length) * m_fontSize * 1.2f);
            m_text = old;
            return v;
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            return GetPreferredValues(text);
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            var old = m_text;
            m_text = text ?? "";
            var info = BuildTextInfo();
            m_text = old;
            return info;
        }

        private TMP_TextInfo BuildTextInfo()
        {
            var info = new TMP_TextInfo(this);
            var raw = m_text ?? "";
            var links = new List<TMP_LinkInfo>();
            if (m_isRichText)
            {
                foreach (Match m in Links.Matches(raw))
                {
                    links.Add(new TMP_LinkInfo { _id = m.Groups[1].Value, _text = Tags.Replace(m.Groups[2].Value, "") });
                }
            }
            var parsed = GetParsedText();
            var chars = new TMP_CharacterInfo[parsed.Length];
            int line = 0;
            var lines = new List<TMP_LineInfo>();
            int lineStart = 0;
            for (int i = 0; i < parsed.Length; i++)
            {
                chars[i] = new TMP_CharacterInfo
                {
                    character = parsed[i],
                    index = i,
                    lineNumber = line,
                    isVisible = !char.IsWhiteSpace(parsed[i]),
                    color = color
                };
                if (parsed[i] == '\n')
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i, characterCount = i - lineStart + 1 });
                    line++;
                    lineStart = i + 1;
                }
                if (parsed[i] == ' ')
                {
                    info.spaceCount++;
                }
            }
            if (parsed.Length > 0)
            {
                lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = parsed.Length - 1, characterCount = parsed.Length - lineStart });
            }
            var words = new List<TMP_WordInfo>();
            foreach (Match w in Regex.Matches(parsed, @"\S+"))
            {
                words.Add(new TMP_WordInfo { firstCharacterIndex = w.Index, lastCharacterIndex = w.Index + w.Length - 1, characterCount = w.Length });
            }
            info.characterInfo = chars;
            info.characterCount = parsed.Length;
            info.lineInfo = lines.ToArray();
            info.lineCount = lines.Count;
            info.wordInfo = words.ToArray();
            info.wordCount = words.Count;
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            info.pageCount = 1;
            info.materialCount = 1;
            return info;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public Material materialForRendering2 => fontSharedMaterial;
    }

    /// <summary>The world-space text component.</summary>
    public class TextMeshPro : TMP_Text
    {
        [SerializeField] private int m_sortingOrder;
        [SerializeField] private int m_sortingLayerID;

        public int sortingOrder { get => m_sortingOrder; set => m_sortingOrder = value; }
        public int sortingLayerID { get => m_sortingLayerID; set => m_sortingLayerID = value; }
        public Renderer renderer => GetComponent<Renderer>();
    }

    public static class TMP_Settings
    {
        public static TMP_FontAsset defaultFontAsset => null;
        public static bool enableWordWrapping => true;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>Headless: there is no layout, so no point falls on a link.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;

        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly) => -1;

        public static int FindIntersectingWord(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
