// Stand-in for the Unity engine: camera, animator, shaders, materials, renderers and lights, with
// only the members the game's scripts call. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor
    }

    public enum LightType
    {
        Directional
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView;
        public float nearClipPlane;
        public float farClipPlane;
        public bool allowHDR;
        public bool allowMSAA;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindObjects<Camera>().FirstOrDefault(camera => camera.enabled && camera.gameObject.tag == "MainCamera");
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Eases the parameter toward value, closing all but 1/e of the gap in each dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = current + (value - current) * (1f - Mathf.Exp(-deltaTime / dampTime));
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Finds Unity's built-in Standard and Legacy Shaders/Diffuse; the stand-in holds no
        /// project shaders, so any other name gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            return name == "Standard" || name == "Legacy Shaders/Diffuse" ? new Shader { name = name } : null;
        }
    }

    public sealed class Material : Object
    {
        private readonly Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color color { get; set; }

        /// <summary>
        /// The Standard shader has _Glossiness and _Metallic; the legacy diffuse one has neither.
        /// </summary>
        public bool HasProperty(string name) => shader.name == "Standard" && (name == "_Glossiness" || name == "_Metallic");

        /// <summary>
        /// Nothing is drawn, so the value is not kept.
        /// </summary>
        public void SetFloat(string name, float value)
        {
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public LightType type;
        public Color color;
        public float intensity;
    }
}
