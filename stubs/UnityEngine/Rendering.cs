// Stand-in for the Unity engine's rendering types (UnityEngine). Nothing is drawn: these hold the
// values the game sets and reads. Camera does the real screen/world projection the game uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn. The components only hold the values the game sets. Camera maps between
    /// screen pixels and world space from its transform, its field of view or orthographic size,
    /// and Screen's size, and AnimationCurve interpolates linearly between keys.
    /// </summary>
    [Serializable]
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Runtime.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        private Vector3 CameraSpace(Vector3 screen)
        {
            float nx = screen.x / Screen.width * 2f - 1f, ny = screen.y / Screen.height * 2f - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, screen.z);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * tan * aspect * screen.z, ny * tan * screen.z, screen.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * CameraSpace(position);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx, ny;
            if (orthographic)
            {
                nx = local.x / (orthographicSize * aspect);
                ny = local.y / orthographicSize;
            }
            else
            {
                float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                nx = local.x / (local.z * tan * aspect);
                ny = local.y / (local.z * tan);
            }
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 local = CameraSpace(new Vector3(position.x, position.y, 0));
                return new Ray(transform.position + transform.rotation * local, transform.forward);
            }
            return new Ray(transform.position, transform.rotation * CameraSpace(new Vector3(position.x, position.y, 1f)));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        private Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
    }

    [Serializable]
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;

        /// <summary>
        /// Does nothing here, as no canvas layout is computed.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    [Serializable]
    public class Texture : Object
    {
        public int width;
        public int height;
    }

    [Serializable]
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    [Serializable]
    public class Sprite : Object
    {
        public Texture2D texture;
    }

    [Serializable]
    public class Material : Object
    {
        public Vector2 mainTextureOffset;

        public Material() { }
    }

    [Serializable]
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    [Serializable]
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    [Serializable]
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
            }
        }

        /// <summary>
        /// Returns and sets the shared material itself, where Unity hands out a per-renderer copy
        /// on first access.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }

        public Material[] materials
        {
            get => (Material[])sharedMaterials.Clone();
            set => sharedMaterials = (Material[])value.Clone();
        }
    }

    [Serializable]
    public class MeshRenderer : Renderer { }

    [Serializable]
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    [Serializable]
    public class LineRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
        /// <summary>A new line has two points, as in Unity.</summary>
        public Vector3[] points = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    [Serializable]
    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    [Serializable]
    public class ParticleSystem : Component
    {
        [SerializeField] private bool emitting;
        public int emittedCount;

        public bool isEmitting => emitting;

        public void Play() => emitting = true;
        public void Stop() => emitting = false;
        public void Stop(bool withChildren) => Stop();
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop();
        /// <summary>
        /// Only adds to a counter; no particles exist here.
        /// </summary>
        public void Emit(int count) => emittedCount += count;
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time, m_Value;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
    }

    /// <summary>Evaluated linearly between keys and clamped at the ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>
        /// The same straight line as Linear here, without the easing Unity's curve has.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            Linear(timeStart, valueStart, timeEnd, valueEnd);

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
