// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags (engine not available here).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic view of the 1080x1920 screen: 2*orthographicSize world units high, centred on the camera.</summary>
    public sealed class Camera : Behaviour
    {
        private static Camera _main;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The first enabled camera tagged MainCamera on an active object. When there is none, one is made
        /// in the active scene: "Main Camera", orthographic, size 5, at (0, 0, -10).
        /// </summary>
        public static Camera main
        {
            get
            {
                if (IsMain(_main)) return _main;
                _main = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (IsMain(c)) return _main = c;
                // When no live MainCamera is found, this stub builds one and keeps it, whereas
                // Unity's Camera.main returns null.
                var go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                return _main = go.AddComponent<Camera>();
            }
        }

        private static bool IsMain(Camera c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera");
        }

        /// <summary>
        /// The half-size always comes from orthographicSize, so a camera with orthographic set to
        /// false is still projected orthographically, unlike Unity, which uses fieldOfView for
        /// perspective cameras.
        /// </summary>
        private Vector2 HalfSize { get { return new Vector2(orthographicSize * aspect, orthographicSize); } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 h = HalfSize;
            Vector3 local = new Vector3((p.x * 2f - 1f) * h.x, (p.y * 2f - 1f) * h.y, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector2 h = HalfSize;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3((local.x / h.x + 1f) / 2f, (local.y / h.y + 1f) / 2f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
    }
}
