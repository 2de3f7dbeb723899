/*
 * Draws an immediate-mode hint panel in the top-left corner of the safe area, which H toggles,
 * with an optional smoothed frame-rate row. Awake builds the rounded panel texture once. OnGUI
 * derives every size from the screen height and calls EnsureStyles, which rebuilds the GUIStyles
 * only when that scale changes and gives the panel style the shared texture. Update only flips
 * visibility and advances the FPS average that OnGUI prints. OnDestroy frees the generated
 * texture.
 */
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("Lake Walk/Game HUD")]
public sealed class GameHUD : MonoBehaviour
{
    [Header("Отображение")]
    [SerializeField] private bool visibleAtStart = true;
    [SerializeField] private bool showFps;

    /// <summary>
    /// Panel fill with alpha below 1 so the scene shows through. CreateRoundedPanelTexture fades
    /// its edges to the same RGB at zero alpha.
    /// </summary>
    private static readonly Color PanelColor = new Color(0.025f, 0.045f, 0.055f, 0.88f);
    private static readonly Color AccentColor = new Color(0.47f, 0.78f, 0.67f, 1f);
    private static readonly Color PrimaryText = new Color(0.95f, 0.97f, 0.94f, 1f);
    private static readonly Color SecondaryText = new Color(0.69f, 0.76f, 0.72f, 1f);

    /// <summary>
    /// Starts from visibleAtStart in Awake and H toggles it. OnGUI draws nothing while it is false,
    /// but Update keeps averaging the frame rate.
    /// </summary>
    private bool isVisible;
    /// <summary>
    /// Exponential moving average of the frame rate, seeded at 60 so the first shown value does not
    /// climb up from zero.
    /// </summary>
    private float smoothedFps = 60f;
    /// <summary>
    /// Scale the current styles were built for. -1 never matches a real scale, which is at least
    /// 0.8.
    /// </summary>
    private float styleScale = -1f;

    private Texture2D panelTexture;
    private GUIStyle panelStyle;
    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle keyStyle;
    private GUIStyle hintStyle;
    private GUIStyle footerStyle;
    private GUIStyle fpsStyle;

    private void Awake()
    {
        isVisible = visibleAtStart;
        // Built once here rather than per frame: 32 px with corner radius 10. The panel style's 12
        // px border slices it so the corners keep their shape at any panel size.
        panelTexture = CreateRoundedPanelTexture(32, 10f, PanelColor);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            isVisible = !isVisible;
        }

        if (showFps)
        {
            // The 0.0001 s floor keeps 1/deltaTime finite on a zero-length frame, capping one
            // sample at 10000.
            float deltaTime = Mathf.Max(0.0001f, Time.unscaledDeltaTime);
            // Frame-rate independent smoothing with a 0.25 s time constant. At 60 fps deltaTime is
            // about 0.0167, so blend is about 1 - e^-0.067, or 0.065 of the new sample per frame;
            // at 30 fps it is about twice that.
            float blend = 1f - Mathf.Exp(-4f * deltaTime);
            smoothedFps = Mathf.Lerp(smoothedFps, 1f / deltaTime, blend);
        }
    }

    private void OnGUI()
    {
        if (!isVisible)
        {
            return;
        }

        // Layout scale from a 900 px reference height, clamped: 1080 px gives 1.2, 720 px gives
        // 0.8, and 2160 px stops at 1.25. Every offset and font size below is multiplied by it.
        float interfaceScale = Mathf.Clamp(Screen.height / 900f, 0.8f, 1.25f);
        // Called inside OnGUI because GUI.skin, which the styles copy, can only be read there.
        EnsureStyles(interfaceScale);

        Rect safeArea = Screen.safeArea;
        // Screen.safeArea is measured from the bottom-left while GUI coordinates start at the
        // top-left, so the top inset is the screen height minus the safe area's top edge.
        float safeTop = Screen.height - safeArea.yMax;
        float margin = 22f * interfaceScale;
        float panelWidth = 326f * interfaceScale;
        // The extra 20 units make room for the FPS label at y+197 with height 18, which ends at
        // 215 inside 226.
        float panelHeight = (showFps ? 226f : 206f) * interfaceScale;
        float x = safeArea.xMin + margin;
        float y = safeTop + margin;
        Rect panelRect = new Rect(x, y, panelWidth, panelHeight);

        // A lower depth draws on top of other OnGUI scripts' output.
        GUI.depth = -50;
        GUI.Box(panelRect, GUIContent.none, panelStyle);

        // GUI.color tints every later GUI call, so it is restored right after the accent bar.
        Color previousColor = GUI.color;
        GUI.color = AccentColor;
        GUI.DrawTexture(new Rect(x, y + 18f * interfaceScale, 3f * interfaceScale, 42f * interfaceScale), Texture2D.whiteTexture);
        GUI.color = previousColor;

        float contentX = x + 22f * interfaceScale;
        // Leaves a 22-unit inset on both sides of the panel.
        float contentWidth = panelWidth - 44f * interfaceScale;
        GUI.Label(new Rect(contentX, y + 15f * interfaceScale, contentWidth, 25f * interfaceScale), "\u041F\u0420\u041E\u0413\u0423\u041B\u041A\u0410 \u0423 \u041E\u0417\u0415\u0420\u0410", titleStyle);
        GUI.Label(new Rect(contentX, y + 40f * interfaceScale, contentWidth, 20f * interfaceScale), "\u0418\u0441\u0441\u043B\u0435\u0434\u0443\u0439\u0442\u0435 \u0431\u0435\u0440\u0435\u0433 \u0432 \u0441\u0432\u043E\u0451\u043C \u0442\u0435\u043C\u043F\u0435", subtitleStyle);

        float rowY = y + 72f * interfaceScale;
        // Three hint rows 24 units apart, each a key label plus a description laid out by
        // DrawHint.
        DrawHint(contentX, rowY, interfaceScale, "WASD", "\u0434\u0432\u0438\u0436\u0435\u043D\u0438\u0435");
        DrawHint(contentX, rowY + 24f * interfaceScale, interfaceScale, "SHIFT", "\u0431\u0435\u0433");
        DrawHint(contentX, rowY + 48f * interfaceScale, interfaceScale, "\u041C\u042B\u0428\u042C", "\u043E\u0441\u043C\u043E\u0442\u0440");

        GUI.Label(new Rect(contentX, y + 151f * interfaceScale, contentWidth, 20f * interfaceScale), "SPACE  \u2014  \u043F\u0440\u044B\u0436\u043E\u043A    ESC  \u2014  \u043A\u0443\u0440\u0441\u043E\u0440", footerStyle);
        GUI.Label(new Rect(contentX, y + 174f * interfaceScale, contentWidth, 20f * interfaceScale), "H  \u2014  \u0441\u043A\u0440\u044B\u0442\u044C \u043F\u043E\u0434\u0441\u043A\u0430\u0437\u043A\u0438", footerStyle);

        if (showFps)
        {
            GUI.Label(new Rect(contentX, y + 197f * interfaceScale, contentWidth, 18f * interfaceScale), Mathf.RoundToInt(smoothedFps) + " FPS", fpsStyle);
        }
    }

    private void OnDestroy()
    {
        if (panelTexture == null)
        {
            return;
        }

        if (Application.isPlaying)
        {
            // Destroy is not allowed outside play mode, so edit-mode teardown uses
            // DestroyImmediate.
            Destroy(panelTexture);
        }
        else
        {
            DestroyImmediate(panelTexture);
        }

        panelTexture = null;
    }

    /// <summary>
    /// A fixed 72-unit key column, with the description starting 82 units to the right, keeps
    /// descriptions aligned across rows.
    /// </summary>
    private void DrawHint(float x, float y, float scale, string key, string description)
    {
        GUI.Label(new Rect(x, y, 72f * scale, 21f * scale), key, keyStyle);
        GUI.Label(new Rect(x + 82f * scale, y, 184f * scale, 21f * scale), description, hintStyle);
    }

    private void EnsureStyles(float scale)
    {
        // Styles are rebuilt only on first use or when the scale moves by 0.01 or more. Without
        // this, new GUIStyle objects would be made on every OnGUI call, and Unity invokes OnGUI
        // several times per frame.
        if (panelStyle != null && Mathf.Abs(styleScale - scale) < 0.01f)
        {
            return;
        }

        styleScale = scale;

        panelStyle = new GUIStyle(GUI.skin.box)
        {
            border = new RectOffset(12, 12, 12, 12),
            padding = new RectOffset(0, 0, 0, 0),
        };
        // Depends on Awake having created panelTexture before the first OnGUI.
        panelStyle.normal.background = panelTexture;

        titleStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = Mathf.RoundToInt(18f * scale),
            fontStyle = FontStyle.Bold,
            normal = { textColor = PrimaryText },
            alignment = TextAnchor.MiddleLeft
        };

        subtitleStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = Mathf.RoundToInt(12f * scale),
            normal = { textColor = SecondaryText },
            alignment = TextAnchor.MiddleLeft
        };

        keyStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = Mathf.RoundToInt(12f * scale),
            fontStyle = FontStyle.Bold,
            normal = { textColor = AccentColor },
            alignment = TextAnchor.MiddleLeft
        };

        hintStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = Mathf.RoundToInt(13f * scale),
            normal = { textColor = PrimaryText },
            alignment = TextAnchor.MiddleLeft
        };

        footerStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = Mathf.RoundToInt(11f * scale),
            normal = { textColor = SecondaryText },
            alignment = TextAnchor.MiddleLeft
        };

        // Copies footerStyle, so it keeps the footer's font size and alignment but is bold and
        // accent-coloured.
        fpsStyle = new GUIStyle(footerStyle)
        {
            fontStyle = FontStyle.Bold,
            normal = { textColor = AccentColor }
        };
    }

    private static Texture2D CreateRoundedPanelTexture(int size, float radius, Color color)
    {
        Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
        {
            name = "Runtime HUD Panel",
            wrapMode = TextureWrapMode.Clamp,
            filterMode = FilterMode.Bilinear,
            hideFlags = HideFlags.DontSave
        };

        // Transparent pixels keep the panel's RGB, so bilinear filtering at the rim blends only
        // alpha instead of fading toward black.
        Color clearColor = new Color(color.r, color.g, color.b, 0f);
        Color[] pixels = new Color[size * size];
        float maxCoordinate = size - 1f;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float distanceFromLeftOrRightEdge = Mathf.Min(x, maxCoordinate - x);
                float distanceFromTopOrBottomEdge = Mathf.Min(y, maxCoordinate - y);
                // dx and dy are nonzero only within radius of a side. Together they measure how
                // far a pixel lies into the rounded rim.
                float dx = Mathf.Max(0f, radius - distanceFromLeftOrRightEdge);
                float dy = Mathf.Max(0f, radius - distanceFromTopOrBottomEdge);
                float distance = Mathf.Sqrt(dx * dx + dy * dy);
                // Coverage falls from 1 to 0 as distance passes from radius-0.25 to radius+0.75.
                // The corner pixel (0,0) has distance about 14.1 and is transparent. Pixel (3,3)
                // has about 9.9 and coverage about 0.85. An edge-middle pixel (0,16) has distance
                // 10 and coverage 0.75.
                float coverage = Mathf.Clamp01(radius + 0.75f - distance);
                pixels[y * size + x] = Color.Lerp(clearColor, color, coverage);
            }
        }

        texture.SetPixels(pixels);
        // No mipmaps. makeNoLongerReadable drops the CPU-side pixel copy after upload.
        texture.Apply(false, true);
        return texture;
    }
}
