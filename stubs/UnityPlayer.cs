// Stand-in for the Unity player, the program that loads the game's scene and runs its frames.
// The scene would hold one object with LakeGameBootstrap; input comes from the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game: each argument is a step of frames with the input held through them, such as
    /// 60:W+LeftShift (frames, then KeyCode names, MouseX=, MouseY= and Scroll= values per frame,
    /// and Focus=off or Focus=on). After each step it prints a line of what the game does.
    /// </summary>
    public static class UnityPlayer
    {
        internal static int frame;

        public static void Main(string[] args)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Reset();
            LoadScene();
            string lastTexts = null;
            foreach (string step in args)
            {
                Step(step);
                Console.WriteLine(Report());
                string texts = string.Join(" | ", GUI.Drawn.Select(drawn => drawn.text).Where(text => text != null));
                if (texts != lastTexts)
                {
                    Console.WriteLine("  HUD: " + (texts.Length > 0 ? texts : "(no text)"));
                }

                lastTexts = texts;
            }

            Quit();
        }

        /// <summary>
        /// Puts the engine's state back as it is when the player starts.
        /// </summary>
        internal static void Reset()
        {
            GameObject.Scene.Clear();
            Object.PendingDestroy.Clear();
            AudioSource.OneShots.Clear();
            GUI.Drawn.Clear();
            Input.held = Input.heldBefore = new HashSet<KeyCode>();
            Time.deltaTime = 0f;
            Time.unscaledTime = 0f;
            Screen.height = 1080;
            Screen.safeArea = new Rect(0f, 0f, 1920f, 1080f);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Application.targetFrameRate = -1;
            GUI.color = new Color(1f, 1f, 1f);
            frame = 0;
        }

        /// <summary>
        /// What the game's scene holds: one object with LakeGameBootstrap.
        /// </summary>
        internal static GameObject LoadScene()
        {
            GameObject bootstrap = new GameObject("Lake Game");
            bootstrap.AddComponent<LakeGameBootstrap>();
            return bootstrap;
        }

        internal static void Step(string step)
        {
            string[] parts = step.Split(':');
            HashSet<KeyCode> held = new HashSet<KeyCode>();
            Input.axes = new Dictionary<string, float>();
            Input.mouseScrollDelta = new Vector2();
            foreach (string input in parts.Length > 1 ? parts[1].Split('+') : new string[0])
            {
                string[] pair = input.Split('=');
                switch (pair[0])
                {
                    case "MouseX":
                    case "MouseY":
                        Input.axes["Mouse " + pair[0].Substring(5)] = float.Parse(pair[1], CultureInfo.InvariantCulture);
                        break;
                    case "Scroll":
                        Input.mouseScrollDelta = new Vector2(0f, float.Parse(pair[1], CultureInfo.InvariantCulture));
                        break;
                    case "Focus":
                        foreach (MonoBehaviour behaviour in Live())
                        {
                            behaviour.Send("OnApplicationFocus", pair[1] != "off");
                        }

                        break;
                    default:
                        held.Add(Enum.Parse<KeyCode>(input));
                        break;
                }
            }

            for (int count = int.Parse(parts[0]); count > 0; count--)
            {
                Input.heldBefore = Input.held;
                Input.held = held;
                RunFrame();
            }
        }

        /// <summary>
        /// One frame of 1 / Application.targetFrameRate seconds: Start for scripts that have not
        /// started, then Update, LateUpdate and OnGUI, then what Destroy was handed.
        /// </summary>
        internal static void RunFrame()
        {
            frame++;
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.unscaledTime += Time.deltaTime;
            GUI.Drawn.Clear();
            foreach (MonoBehaviour behaviour in Live().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }

            foreach (string message in new[] { "Update", "LateUpdate", "OnGUI" })
            {
                foreach (MonoBehaviour behaviour in Live().Where(behaviour => behaviour.started))
                {
                    behaviour.Send(message);
                }
            }

            Object.DestroyPending();
        }

        /// <summary>
        /// The enabled scripts, taken as they are now, since scripts add and destroy objects while
        /// they run; one destroyed meanwhile is passed over.
        /// </summary>
        private static IEnumerable<MonoBehaviour> Live()
        {
            return GameObject.FindObjects<MonoBehaviour>().ToList().Where(behaviour => behaviour != null && behaviour.enabled);
        }

        /// <summary>
        /// Destroys the scene as Unity does on quit.
        /// </summary>
        internal static void Quit()
        {
            foreach (GameObject root in GameObject.Scene.Where(gameObject => gameObject.transform.parent == null).ToList())
            {
                Object.DestroyImmediate(root);
            }

            Object.DestroyPending();
        }

        private static string Report()
        {
            ThirdPersonPlayer player = Object.FindAnyObjectByType<ThirdPersonPlayer>();
            OrbitCamera orbit = Object.FindAnyObjectByType<OrbitCamera>();
            Vector3 planarVelocity = player.Velocity;
            planarVelocity.y = 0f;
            float focusDistance = (orbit.transform.position - (player.transform.position + orbit.targetOffset)).magnitude;
            bool ambience = GameObject.FindObjects<AudioSource>().Any(source => source.loop && source.isPlaying);
            string birds = AudioSource.OneShots.Count.ToString();
            if (AudioSource.OneShots.Count > 0)
            {
                (AudioClip clip, float pitch, float panStereo) = AudioSource.OneShots[AudioSource.OneShots.Count - 1];
                birds += $", last {clip.name} at pitch {pitch:0.00}, pan {panStereo:0.00}";
            }

            return $"frame {frame}: player {player.transform.position} {(player.IsGrounded ? "grounded" : "airborne")}, speed {planarVelocity.magnitude:0.00}; "
                   + $"camera {orbit.transform.position}, {focusDistance:0.00} from focus; cursor {(orbit.IsCursorLocked ? "locked" : "free")}; "
                   + $"ambience {(ambience ? "playing" : "stopped")}; bird one-shots {birds}";
        }
    }
}
