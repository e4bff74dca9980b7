/*
 * Loads a trolley prefab from an asset bundle, builds it under this object, and animates its
 * wheels and handle each frame. ChangeTrolley starts an async load. On completion the prefab is
 * kept, and it is built at once only if no callback is waiting; otherwise building is left to
 * whoever calls the public CreateTrolley. CreateTrolley replaces any earlier instance, requests
 * the material from the same bundle, collects wheel and handle children and adds configured Rotate
 * components. The material arriving sets m_Loaded, which gates LateUpdate, and one frame later the
 * bundle itself is released.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo;
using BrivaRo.FFBundleManager;

public class TrolleyBase : MonoBehaviour
{
    /// <summary>
    /// A radius of 0 turns off wheel spinning in UpdateWheels.
    /// </summary>
    protected float m_WheelRadius = 0.5f;

    protected List<Transform> m_Wheels;
    protected Transform m_Transform;
    /// <summary>
    /// Position at the last wheel update, used by derived classes to measure distance travelled.
    /// </summary>
    protected Vector3 m_LastPosition;
    protected bool m_TrolleyOn = false;
    protected Transform m_TrolleyChassisTransform;
    protected Transform m_TrolleyHandleTransform;
    protected GameObject m_Trolley_HandleGO;
    protected GameObject m_Trolley_ChassisGO;
    protected GameObject m_Trolley_TrailGO;
    /// <summary>
    /// Holds the prefab returned by the load until CreateTrolley instantiates it, then goes back to
    /// null.
    /// </summary>
    private GameObject m_AssetBundle;
    /// <summary>
    /// Name requested or being loaded; it is cleared once the bundle is unloaded, while
    /// m_LoadedTrolleyName keeps the name whose material finished loading.
    /// </summary>
    protected string m_CurrentTrolleyName = string.Empty;
    protected string m_LoadedTrolleyName = string.Empty;
    protected bool m_Loaded = false;
    protected Vector3 m_FloorPosition;
    protected Vector3 m_UIFloorOffset;
    protected Material m_Material;
    private AssetBundleLoadAssetOperation m_AssetBundleLoadAssetOperation;

    public delegate void TrolleyCallback(TrolleyBase lCharacter, bool lSuccess);

    /// <summary>
    /// One-shot: cleared right after it is invoked.
    /// </summary>
    private TrolleyCallback m_Callback;

    #region Properties
    public bool Loaded { get { return m_Loaded; } }
    public float Progress
    {
        get
        {
            // Between CreateTrolley and the material arriving, the operation is already cleared
            // and m_Loaded is still false, so this reads 0 for that span.
            if (m_Loaded) return 1;
            return m_AssetBundleLoadAssetOperation == null ? 0 : m_AssetBundleLoadAssetOperation.Progress();
        }
    }
    #endregion Properties

    #region mono callbacks
    public virtual void Awake()
    {
        m_Transform = transform;

        m_UIFloorOffset = Vector3.zero;
        m_UIFloorOffset.y = 0.5f;
    }


    public virtual void Start() { }

    protected virtual void LateUpdate()
    {
        if (m_Loaded)
        {
            UpdateWheels();
            if (m_TrolleyHandleTransform == null)
            {
                // The curve is sampled at time since level load and scaled to degrees about X; a
                // curve value of 0.5 gives 19 degrees.
                m_Trolley_HandleGO.transform.localRotation = Quaternion.Euler(SingletonMonoBehaviour<TrolleyManager>.Instance.m_TrolleyHandleCurve.Evaluate(Time.timeSinceLevelLoad) * 38.0f, 0.0f, 0.0f);
            }
            else
            {
                m_TrolleyHandleTransform.localRotation = Quaternion.Euler(SingletonMonoBehaviour<TrolleyManager>.Instance.m_TrolleyHandleCurve.Evaluate(Time.timeSinceLevelLoad) * 38.0f, 0.0f, 0.0f);
            }
        }
    }

    public virtual void OnDestroy()
    {
        // Destroys the instances first, then releases the bundle if a name is still held.
        Unload();
        UnloadTrolley_Invoke();
    }
    #endregion mono callbacks

    #region Public Methods
    protected virtual void Unload()
    {
        // Meshes, texture and material are released only when TrolleyManager's current trolley
        // differs from this one, so assets still in use by the current trolley stay loaded.
        if (m_LoadedTrolleyName != SingletonMonoBehaviour<TrolleyManager>.Instance.CurrentTrolleyName)
        {
            MeshFilter[] lMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
            for (int iLoop = 0; iLoop < lMeshFilters.Length; iLoop++)
            {
                if (lMeshFilters[iLoop] != null && lMeshFilters[iLoop].sharedMesh != null)
                {
                    Resources.UnloadAsset(lMeshFilters[iLoop].sharedMesh);
                }
            }

            if (m_Material != null)
            {
                Resources.UnloadAsset(m_Material.mainTexture);
                Resources.UnloadAsset(m_Material);
                m_Material = null;
            }
        }

        // Spawned objects are destroyed in every case, whatever the name check decided.
        if (m_Trolley_HandleGO != null)
        {
            UnityEngine.Object.Destroy(m_Trolley_HandleGO);
            m_Trolley_HandleGO = null;
        }
        if (m_Trolley_ChassisGO != null)
        {
            UnityEngine.Object.Destroy(m_Trolley_ChassisGO);
            m_Trolley_ChassisGO = null;
        }
        if (m_Trolley_TrailGO != null)
        {
            UnityEngine.Object.Destroy(m_Trolley_TrailGO);
            m_Trolley_TrailGO = null;
        }
    }

    /// <summary>
    /// Base version spins each wheel a fixed 15 degrees per frame, however far the trolley moved.
    /// </summary>
    protected virtual void UpdateWheels()
    {
        if (m_Wheels == null || m_Wheels.Count == 0 || m_WheelRadius == 0)
            return;

        float lAngle = 15f;

        Vector3 lTempVector = Vector3.zero;
        for (int iLoop = 0; iLoop < m_Wheels.Count; iLoop++)
        {
            if (m_Wheels[iLoop] != null)
            {
                lTempVector.x = lAngle;
                m_Wheels[iLoop].Rotate(lTempVector);
            }
        }
        m_LastPosition = m_Transform.position;
    }

    public virtual void UpdateFloor() { }

    #region Load / Set-up
    /// <summary>
    /// A null callback keeps any callback already pending. Requesting the name already current
    /// starts no load, and no callback fires for it.
    /// </summary>
    public virtual void ChangeTrolley(string lName, TrolleyCallback lCallback)
    {
        if (lCallback != null)
            m_Callback = lCallback;

        if (m_CurrentTrolleyName != lName)
        {
            m_CurrentTrolleyName = lName;
            m_Loaded = false;
            string lPath = string.Format("Trolley/{0}", lName);
            m_AssetBundleLoadAssetOperation = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetAsync(m_CurrentTrolleyName, "trolley", typeof(GameObject), 1, OnTrollyLoadComplete);
        }
    }

    /// <summary>
    /// On a failed load, the bundle is unloaded and the name cleared so the same trolley can be
    /// requested again; the callback still runs, with false.
    /// </summary>
    protected void OnTrollyLoadComplete(AssetBundleLoadedArgs obj)
    {
        bool lSuccess = false;
        var lAssetBundleManager = SingletonMonoBehaviour<AssetBundleManager>.Instance;

        if (obj.operation is AssetBundleLoadAssetOperation)
        {
            var lLoadAssetOperation = obj.operation as AssetBundleLoadAssetOperation;
            if (obj.loadedBundle == null)
            {
                string lErrorString = lAssetBundleManager.GetDownloadError(obj.bundleName);
                Debug.LogError("OnTrollyLoadComplete = " + lErrorString);
                lAssetBundleManager.UnloadAssetBundle(m_CurrentTrolleyName);
                m_CurrentTrolleyName = string.Empty;
            }
            else
            {
                lSuccess = true;
                m_AssetBundle = lLoadAssetOperation.GetAsset<GameObject>();
                // Builds at once only when nobody is waiting on the load.
                if (m_Callback == null)
                {
                    CreateTrolley();
                }
            }
        }

        DoCallback(lSuccess);
    }

    private void DoCallback(bool lSuccess)
    {
        if (m_Callback != null)
        {
            m_Callback(this, lSuccess);
            m_Callback = null;
        }
    }

    /// <summary>
    /// Does nothing without a pending prefab, so a second call before the next load is harmless.
    /// </summary>
    public void CreateTrolley()
    {
        if (m_AssetBundle != null)
        {
            Unload();
            m_Trolley_ChassisGO = UnityEngine.Object.Instantiate(m_AssetBundle) as GameObject;
            // From here m_Transform is the chassis, so wheel distance is measured from the spawned
            // chassis, not this object.
            m_Transform = m_TrolleyChassisTransform = m_Trolley_ChassisGO.transform;

            // m_Loaded is set only when this material request completes.
            SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetAsync(m_CurrentTrolleyName, "trolley", typeof(Material), -1, OnTrollyMaterialComplete);

            InitTrolley();
            AddRotationScripts();

            m_AssetBundle = null;
            m_AssetBundleLoadAssetOperation = null;
        }
    }

    protected virtual void OnTrollyMaterialComplete(AssetBundleLoadedArgs obj)
    {

        if (obj.operation is AssetBundleLoadAssetOperation)
        {
            var lLoadAssetOperation = obj.operation as AssetBundleLoadAssetOperation;
            if (obj.loadedBundle == null)
            {
                string lErrorString = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetDownloadError(obj.bundleName);
                Debug.LogError("OnTrollyMaterialComplete = " + lErrorString);
                // Returning here leaves m_Loaded false, so LateUpdate never animates this trolley.
                return;
            }

            m_Material = lLoadAssetOperation.GetAsset<Material>();

            if (m_Material != null)
            {
                // Appends the realtime stamp so each loaded material gets a distinct name.
                m_Material.name += " " + Time.realtimeSinceStartup;
                m_Material.SetTexture("_Cube", SingletonMonoBehaviour<TrolleyManager>.Instance.EnviromentCubemap);
                m_Material.color = Color.white;
            }
            m_Loaded = true;
            m_LoadedTrolleyName = m_CurrentTrolleyName;

            // Releases the bundle one frame later, after the prefab and material have been taken
            // from it.
            this.InvokeFrameFF("UnloadTrolley_Invoke", 1);
        }
    }

    /// <summary>
    /// Clearing m_CurrentTrolleyName means a later ChangeTrolley with the same name loads it again.
    /// </summary>
    public void UnloadTrolley_Invoke()
    {
        if (!string.IsNullOrEmpty(m_CurrentTrolleyName))
        {
            AssetBundleManager lAssetBundleManager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
            lAssetBundleManager.UnloadAssetBundle(m_CurrentTrolleyName);
            m_CurrentTrolleyName = string.Empty;
        }
    }

    public void TrolleyTint(Color lColor)
    {
        if (m_Material != null)
        {
            m_Material.color = lColor;
        }
    }

    /// <summary>
    /// Parents the chassis under this object and gives it this object's layer, then scans only its
    /// direct children. Names containing lowercase "wheel" become wheels, and names containing
    /// "handle" in any case become the handle. A name with both counts as a wheel, and the last
    /// handle found wins.
    /// </summary>
    protected void InitTrolley()
    {
        if (m_Trolley_ChassisGO != null)
        {
            Transform lRootTransform = m_Trolley_ChassisGO.transform;
            Generic.ObjectAttach(lRootTransform, transform);
            Generic.ForceLayer(m_Trolley_ChassisGO, gameObject.layer);

            Transform lTransform = null;
            m_Wheels = new List<Transform>();

            for (int iLoop = 0; iLoop < lRootTransform.childCount; iLoop++)
            {
                lTransform = lRootTransform.GetChild(iLoop);
                if (lTransform != null)
                {
                    if (lTransform.name.Contains("wheel"))
                    {
                        m_Wheels.Add(lTransform);
                    }
                    else if (lTransform.name.ToLower().Contains("handle"))
                    {
                        m_Trolley_HandleGO = lTransform.gameObject;
                        m_TrolleyHandleTransform = m_Trolley_HandleGO.transform;
                    }
                }
            }
            if (m_Trolley_HandleGO != null && m_TrolleyHandleTransform != null)
            {
                // The handle is moved out from under the chassis to sit directly under this object
                // at a fixed local offset.
                Generic.ObjectAttach(m_TrolleyHandleTransform, transform);
                m_Trolley_HandleGO.transform.localPosition = new Vector3(0.0f, 0.4039968f, 0.09796799f);
            }
        }
    }

    /// <summary>
    /// For each TrolleyManager detail entry whose trolley name matches, finds the child at that
    /// path under the chassis and adds a Rotate with the entry's speed; paths that are not found
    /// are skipped. It runs before the name is cleared by UnloadTrolley_Invoke.
    /// </summary>
    private void AddRotationScripts()
    {
        if (m_Trolley_ChassisGO != null)
        {
            Transform lTransform = null;
            Rotate lRotate = null;
            for (int i = 0; i < SingletonMonoBehaviour<TrolleyManager>.Instance.RotationScriptDetails.Length; i++)
            {
                if (SingletonMonoBehaviour<TrolleyManager>.Instance.RotationScriptDetails[i].m_Trolley == m_CurrentTrolleyName)
                {
                    lTransform = m_Trolley_ChassisGO.transform.FindChild(SingletonMonoBehaviour<TrolleyManager>.Instance.RotationScriptDetails[i].m_Path);
                    if (lTransform != null)
                    {
                        lRotate = lTransform.gameObject.AddComponent<Rotate>();
                        lRotate.rotateSpeed = SingletonMonoBehaviour<TrolleyManager>.Instance.RotationScriptDetails[i].m_RotateSpeed;
                    }
                }
            }
        }
    }
    #endregion Load / Set-up

    /// <summary>
    /// Copies world position and rotation, but the bone's local scale, onto the object; a null on
    /// either side skips the copy.
    /// </summary>
    public void FollowTransform(Transform lObject, Transform lBone)
    {
        if (lObject != null && lBone != null)
        {
            lObject.position = lBone.position;
            lObject.rotation = lBone.rotation;
            lObject.localScale = lBone.localScale;
        }
    }

    #endregion Public Methods
}
