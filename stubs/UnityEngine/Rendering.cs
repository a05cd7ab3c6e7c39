// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer, LineRenderer, MeshFilter, Mesh,
// CombineInstance, Material, ParticleSystem and StaticBatchingUtility: no renderer, no geometry;
// they keep what the code sets (materials, colors, line points) and count what is emitted. Own code.
using System;

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Material : Object
    {
        Material()
        {
        }

        public Material(string name) // host hook
        {
            this.name = name;
        }

        internal Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public class Mesh : Object
    {
        public Mesh()
        {
        }

        /// <summary>How many instances the last CombineMeshes took. // host hook</summary>
        public int CombinedCount { get; private set; } // host hook

        /// <summary>No geometry here: only the number of combined instances is kept.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            CombinedCount = combine == null ? 0 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>A component with its own enabled flag, as in Unity (not a Behaviour).</summary>
    public class Renderer : Component
    {
        Material[] materialArray = new Material[0];
        [NonSerialized] Material instance;

        public bool enabled { get; set; } = true;

        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        public Material sharedMaterial
        {
            get { return materialArray.Length > 0 ? materialArray[0] : null; }
            set
            {
                if (materialArray.Length == 0)
                {
                    materialArray = new Material[1];
                }
                materialArray[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materialArray.Clone(); } // host hook (get)
            set { materialArray = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use; it then is the shared one too.</summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (Object.IsNull(instance) || !ReferenceEquals(instance, shared))
                {
                    instance = Object.IsNull(shared) ? new Material("Default-Material") : new Material(shared);
                    instance.name += " (Instance)";
                    sharedMaterial = instance;
                }
                return instance;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        Gradient gradient = new Gradient();

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) // host hook
        {
            return index >= 0 && index < positions.Length ? positions[index] : Vector3.zero;
        }

        /// <summary>Read and written as a copy: changing the returned gradient does not change the line.</summary>
        public Gradient colorGradient
        {
            get { return Copy(gradient); }
            set { gradient = value == null ? new Gradient() : Copy(value); }
        }

        static Gradient Copy(Gradient g)
        {
            Gradient copy = new Gradient();
            copy.SetKeys(g.colorKeys, g.alphaKeys);
            return copy;
        }
    }

    /// <summary>Nothing dies here, so particleCount is the number of particles emitted.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        [NonSerialized] int emitted;

        public int particleCount // host hook
        {
            get { return emitted; }
        }

        public bool isPlaying // host hook
        {
            get { return playing; }
        }

        public void Emit(int count)
        {
            emitted += Math.Max(0, count);
        }

        public void Play()
        {
            playing = true;
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>No renderer: nothing to batch.</summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
