// Stand-in for the Unity engine: immediate-mode GUI, styles and textures, with only the members
// the game's scripts call. Nothing is drawn; GUI records what each frame's OnGUI draws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public enum FilterMode
    {
        Bilinear
    }

    public static class GUI
    {
        /// <summary>
        /// What OnGUI drew in this frame, in order: where, the text (null for a box or texture)
        /// and the style.
        /// </summary>
        internal static readonly List<(Rect position, string text, GUIStyle style)> Drawn = new List<(Rect, string, GUIStyle)>();

        public static GUISkin skin { get; } = new GUISkin();
        public static Color color { get; set; }
        public static int depth { get; set; }

        /// <summary>
        /// Unity draws these, but the stub only appends each call to Drawn, with null text for Box
        /// and DrawTexture, so Box's content is dropped.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add((position, text, style));
        public static void Box(Rect position, GUIContent content, GUIStyle style) => Drawn.Add((position, null, style));
        public static void DrawTexture(Rect position, Texture image) => Drawn.Add((position, null, null));
    }

    public sealed class GUISkin
    {
        public readonly GUIStyle box = new GUIStyle();
        public readonly GUIStyle label = new GUIStyle();
    }

    public sealed class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public sealed class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
            normal.textColor = other.normal.textColor;
            border = other.border;
            padding = other.padding;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
        }

        public GUIStyleState normal { get; } = new GUIStyleState();
        public RectOffset border { get; set; }
        public RectOffset padding { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;
        private bool readable = true;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // Format and mipChain are ignored, unlike in Unity.
            pixels = new Color[width * height];
        }

        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4, TextureFormat.RGBA32, false) { pixels = Enumerable.Repeat(new Color(1f, 1f, 1f), 16).ToArray() };

        /// <summary>
        /// Fails as in Unity once Apply has made the texture no longer readable.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            if (!readable)
            {
                throw new UnityException("Texture '" + name + "' is not readable.");
            }

            pixels = (Color[])colors.Clone();
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            // Only the readable flag changes here, while Unity also uploads the pixels to the
            // graphics card and, when asked, rebuilds the mipmaps.
            readable = !makeNoLongerReadable;
        }
    }

    public sealed class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
