// Stand-in for UnityEngine.Camera: camera state (orthographic size, aspect, colours, rects) and the
// screen / viewport / world point conversions computed from its transform and the fixed Screen size.
// Camera.main is the first enabled camera on an active object tagged "MainCamera". Nothing is drawn.
using System.Collections.Generic;
using Stubs.Engine;

namespace UnityEngine
{
    [RequireComponent(typeof(Transform))]
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        private float _aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (var cam in Registry.FindObjectsOfType<Camera>(false))
                {
                    if (cam.enabled && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public static Camera current
        {
            get { return main; }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var cam in Registry.FindObjectsOfType<Camera>(false))
                {
                    if (cam.enabled)
                    {
                        list.Add(cam);
                    }
                }
                return list.ToArray();
            }
        }

        public static int allCamerasCount
        {
            get { return allCameras.Length; }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : pixelWidth / (float)pixelHeight; }
            set { _aspect = value; }
        }

        public void ResetAspect()
        {
            _aspect = -1f;
        }

        public int pixelWidth
        {
            get { return Mathf.Max(1, Mathf.RoundToInt(Screen.width * m_Rect.width)); }
        }

        public int pixelHeight
        {
            get { return Mathf.Max(1, Mathf.RoundToInt(Screen.height * m_Rect.height)); }
        }

        public Rect pixelRect
        {
            get { return new Rect(Screen.width * m_Rect.x, Screen.height * m_Rect.y, pixelWidth, pixelHeight); }
            set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        private float HalfHeightAt(float distance)
        {
            return m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            float halfW = halfH * aspect;
            var t = transform;
            return t.position
                + t.right * ((position.x - 0.5f) * 2f * halfW)
                + t.up * ((position.y - 0.5f) * 2f * halfH)
                + t.forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var t = transform;
            var d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            float halfH = HalfHeightAt(z);
            float halfW = halfH * aspect;
            float x = halfW == 0f ? 0.5f : Vector3.Dot(d, t.right) / (2f * halfW) + 0.5f;
            float y = halfH == 0f ? 0.5f : Vector3.Dot(d, t.up) / (2f * halfH) + 0.5f;
            return new Vector3(x, y, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            var dir = m_Orthographic ? transform.forward : (origin - transform.position);
            return new Ray(origin, dir);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            return ScreenPointToRay(ViewportToScreenPoint(position));
        }

        public void Render()
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
