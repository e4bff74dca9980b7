// Stands in for UnityEngine.Camera: keeps its settings and projects points with a real perspective or orthographic projection.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;

        // The first enabled camera tagged MainCamera in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera lCamera in allCameras)
                    if (lCamera.CompareTag("MainCamera"))
                        return lCamera;
                return null;
            }
        }

        /// <summary>
        /// Always the main camera here, whereas Unity gives the camera that is rendering at that
        /// moment and null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> lResult = new List<Camera>();
                foreach (Object lObject in EngineLoop.SceneObjects(typeof(Camera), false))
                    if (((Camera)lObject).enabled)
                        lResult.Add((Camera)lObject);
                return lResult.ToArray();
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public int eventMask { get; set; } = -1;
        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
            set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect { get { Rect lPixels = pixelRect; return lPixels.height > 0f ? lPixels.width / lPixels.height : 1f; } }

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight(float pDistance)
        {
            return m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * pDistance;
        }

        // x, y in 0..1 across the view; z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 lLocal = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float lHalfHeight = HalfHeight(lLocal.z);
            float lHalfWidth = lHalfHeight * aspect;
            if (lHalfHeight == 0f)
                return new Vector3(0.5f, 0.5f, lLocal.z);
            return new Vector3(lLocal.x / lHalfWidth * 0.5f + 0.5f, lLocal.y / lHalfHeight * 0.5f + 0.5f, lLocal.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float lHalfHeight = HalfHeight(position.z);
            float lHalfWidth = lHalfHeight * aspect;
            Vector3 lLocal = new Vector3((position.x - 0.5f) * 2f * lHalfWidth, (position.y - 0.5f) * 2f * lHalfHeight, position.z);
            return transform.position + transform.rotation * lLocal;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect lPixels = pixelRect;
            return new Vector3(lPixels.x + position.x * lPixels.width, lPixels.y + position.y * lPixels.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect lPixels = pixelRect;
            return new Vector3((position.x - lPixels.x) / lPixels.width, (position.y - lPixels.y) / lPixels.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 lNear = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 lFar = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane + 1f));
            return new Ray(lNear, lFar - lNear);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // True when part of the box lies in the view between the clip planes.
        internal bool Sees(Bounds pBounds)
        {
            Vector3 lMin = pBounds.min, lMax = pBounds.max;
            float lMinX = float.MaxValue, lMinY = float.MaxValue, lMinZ = float.MaxValue;
            float lMaxX = float.MinValue, lMaxY = float.MinValue, lMaxZ = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                Vector3 lCorner = new Vector3((i & 1) == 0 ? lMin.x : lMax.x, (i & 2) == 0 ? lMin.y : lMax.y, (i & 4) == 0 ? lMin.z : lMax.z);
                Vector3 lLocal = Quaternion.Inverse(transform.rotation) * (lCorner - transform.position);
                Vector3 lView = WorldToViewportPoint(lCorner);
                if (!m_Orthographic && lLocal.z <= 0f)
                    lView = new Vector3(lLocal.x >= 0f ? float.MaxValue : float.MinValue, lLocal.y >= 0f ? float.MaxValue : float.MinValue, lLocal.z);
                lMinX = Mathf.Min(lMinX, lView.x); lMaxX = Mathf.Max(lMaxX, lView.x);
                lMinY = Mathf.Min(lMinY, lView.y); lMaxY = Mathf.Max(lMaxY, lView.y);
                lMinZ = Mathf.Min(lMinZ, lLocal.z); lMaxZ = Mathf.Max(lMaxZ, lLocal.z);
            }
            return lMaxX >= 0f && lMinX <= 1f && lMaxY >= 0f && lMinY <= 1f && lMaxZ >= m_NearClipPlane && lMinZ <= m_FarClipPlane;
        }

        // The render step: each enabled renderer that a camera sees (its layer in the camera's
        // culling mask) gets OnWillRenderObject on its object's scripts, once per camera.
        internal static void RenderAll()
        {
            Camera[] lCameras = allCameras;
            foreach (Object lObject in EngineLoop.SceneObjects(typeof(Renderer), false))
            {
                Renderer lRenderer = (Renderer)lObject;
                lRenderer.m_Visible = false;
                if (!lRenderer.enabled)
                    continue;
                foreach (Camera lCamera in lCameras)
                {
                    if (lRenderer.m_Destroyed || (lCamera.m_CullingMask & (1 << lRenderer.gameObject.layer)) == 0 || !lCamera.Sees(lRenderer.bounds))
                        continue;
                    lRenderer.m_Visible = true;
                    foreach (Component lComponent in lRenderer.gameObject.m_Components.ToArray())
                        if (lComponent is MonoBehaviour && ((MonoBehaviour)lComponent).m_Live)
                            Messages.Send(lComponent, "OnWillRenderObject");
                }
            }
        }
    }
}
