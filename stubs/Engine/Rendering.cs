// Stand-in for the Unity engine's rendering types, which draw nothing but keep what is set:
// Camera (Camera.main, WorldToViewportPoint by a plain perspective), Renderer and its materials,
// Material and Shader values (globals and keywords too, so a run can read them back), Mesh,
// textures, Sprite, TextAsset, ParticleSystem counts, and the no-op Gizmos and Graphics.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Component c in Runtime.Components)
                {
                    if (c is Camera camera && camera.enabledState && camera.IsAlive && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Width over height of the screen (or of the target texture).
        public float aspect
        {
            get
            {
                if (!(targetTexture is null) && targetTexture.height > 0)
                {
                    return (float)targetTexture.width / targetTexture.height;
                }
                float w = Screen.width * rect.width;
                float h = Screen.height * rect.height;
                return h > 0f ? w / h : 1f;
            }
        }

        // (0,0) bottom-left to (1,1) top-right of the view; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.PI / 180f) * local.z;
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            float x = 0.5f + local.x / (2f * halfHeight * aspect);
            float y = 0.5f + local.y / (2f * halfHeight);
            return new Vector3(x, y, local.z);
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Camera c = (Camera)source;
            fieldOfView = c.fieldOfView;
            rect = c.rect;
            clearFlags = c.clearFlags;
            backgroundColor = c.backgroundColor;
            cullingMask = c.cullingMask;
            targetTexture = c.targetTexture;
        }
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];

        // Whether this renderer has its own copies yet (the engine makes them on first access of material(s)).
        private bool ownCopies;

        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = value == null ? new Material[0] : (Material[])value.Clone();
                ownCopies = false;
            }
        }

        // This renderer's own copy of its first material, so changing it leaves the shared asset alone.
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (!ownCopies)
                {
                    for (int i = 0; i < shared.Length; i++)
                    {
                        if (!(shared[i] is null))
                        {
                            shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                        }
                    }
                    ownCopies = true;
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            Renderer r = (Renderer)source;
            shared = (Material[])r.shared.Clone();
            ownCopies = false;
            shadowCastingMode = r.shadowCastingMode;
            receiveShadows = r.receiveShadows;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();
        private static readonly HashSet<string> keywords = new HashSet<string>();

        private Shader(string name)
        {
            this.name = name;
        }

        // Every name is found, and the same name gives the same Shader (so shaders compare equal).
        public static Shader Find(string name)
        {
            // Unlike Unity, where Shader.Find gives null for a name it has no shader for, this
            // stub makes a shader for any name it is asked for.
            if (!found.TryGetValue(name, out Shader shader) || !shader)
            {
                shader = new Shader(name);
                found[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            return Animator.StringToHash(name);
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            globalFloats[nameID] = value;
        }

        public static float GetGlobalFloat(int nameID)
        {
            return globalFloats.TryGetValue(nameID, out float v) ? v : 0f;
        }

        public static float GetGlobalFloat(string name)
        {
            return GetGlobalFloat(PropertyToID(name));
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            globalVectors[nameID] = value;
        }

        public static void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public static bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }

        internal static void Clear()
        {
            found.Clear();
            globalFloats.Clear();
            globalVectors.Clear();
            keywords.Clear();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader is null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, Vector4> p in source.vectors)
            {
                vectors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Color> p in source.colors)
            {
                colors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Texture> p in source.textures)
            {
                textures[p.Key] = p.Value;
            }
        }

        internal override Object CloneAsset()
        {
            return new Material(this) { name = name + "(Clone)" };
        }

        public void SetVector(int nameID, Vector4 value)
        {
            vectors[nameID] = value;
        }

        public Vector4 GetVector(int nameID)
        {
            return vectors.TryGetValue(nameID, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f);
        }

        public Vector4 GetVector(string name)
        {
            return GetVector(Shader.PropertyToID(name));
        }

        /// <summary>
        /// Colors are kept apart from vectors, so GetVector on a property set here returns zero. In
        /// Unity a color and a vector of the same property are one value, readable through either
        /// call.
        /// </summary>
        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        public void SetTexture(int nameID, Texture value)
        {
            textures[nameID] = value;
        }

        public Texture GetTexture(int nameID)
        {
            return textures.TryGetValue(nameID, out Texture t) ? t : null;
        }

        // Nothing is drawn; the pass is always there.
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These are plain fields, so reading gives the array itself and assigning stores it
        /// unchecked. Unity's Mesh properties hand out copies and check triangle indices against
        /// the vertex count.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped. In Unity it sets the bit count of the depth buffer, which
        /// reads back through the depth property.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    // The host makes sprites with new Sprite { name = ... }.
    public sealed class Sprite : Object
    {
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Particles are only counted: Play/Stop switch isPlaying, Emit adds to particleCount.
    public sealed class ParticleSystem : Component
    {
        private bool playing;

        public int particleCount { get; private set; }

        public bool isPlaying
        {
            get { return playing && enabledState; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// The count only grows, and Stop leaves it as it is. In Unity emitted particles die at the
        /// end of their lifetime, so particleCount falls again.
        /// </summary>
        public void Emit(int count)
        {
            particleCount += count;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
        {
        }
    }
}
