// Stand-in for the Unity engine: input, time, screen, cursor and settings, with only the members
// the game's scripts call. The values are what the player stand-in (UnityPlayer.cs) sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A,
        D,
        H,
        S,
        W,
        Space,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        LeftShift,
        RightShift,
        Mouse0
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Input
    {
        /// <summary>
        /// Keys and mouse buttons held in this frame and in the one before it.
        /// </summary>
        internal static HashSet<KeyCode> held;
        internal static HashSet<KeyCode> heldBefore;
        internal static Dictionary<string, float> axes;

        public static Vector2 mouseScrollDelta { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        /// <summary>
        /// True only in the first frame that the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }

        /// <summary>
        /// The stand-in does not scale time.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
    }

    public static class Screen
    {
        public static int height { get; internal set; }
        public static Rect safeArea { get; internal set; }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// The stand-in is always the player, never the editor.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class RenderSettings
    {
        /// <summary>
        /// The stand-in's scene has no skybox.
        /// </summary>
        public static Material skybox { get; }
    }
}
