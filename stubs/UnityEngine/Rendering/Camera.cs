// Stand-in for Unity's Camera (orthographic projection looking down +z; Render draws nothing).
using UnityEngine.Host;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        private float m_Aspect = -1f;
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        // Width over height: the screen's, or the target texture's while one is set, unless a script sets it.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                if (targetTexture != null && targetTexture.height > 0) return (float)targetTexture.width / targetTexture.height;
                return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // The enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllObjects)
                    if (go != null && go.activeInHierarchy && go.CompareTag("MainCamera"))
                    {
                        Camera camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled)
                            return camera;
                    }
                return null;
            }
        }

        /// <summary>
        /// Only the camera's position is used here: rotation is ignored and the projection stays
        /// orthographic even when orthographic is false, unlike Unity, which uses the camera's
        /// rotation and a perspective projection in that case.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 p = transform.position;
            float height = orthographicSize * 2f;
            return new Vector3(p.x + (viewport.x - 0.5f) * height * aspect, p.y + (viewport.y - 0.5f) * height, p.z + viewport.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            float height = orthographicSize * 2f;
            return new Vector3((world.x - p.x) / (height * aspect) + 0.5f, (world.y - p.y) / height + 0.5f, world.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 screen) { return new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z); }
        public Vector3 ViewportToScreenPoint(Vector3 viewport) { return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z); }

        public void Render() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void CopyTexture(Texture src, Texture dst) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.PostProcessing
{
    // Stand-in for the post-processing package's layer: enabling it changes nothing on screen.
    public sealed class PostProcessLayer : MonoBehaviour { }
    public sealed class PostProcessVolume : MonoBehaviour { public bool isGlobal; public float weight = 1f; }
}
