/*
 * Per-run placement state lives in m_PlacedThisRun and m_NextPlacementDistance, and both are reset
 * whenever GameController begins the Intro or MainMenu state, through the handler that Start
 * subscribes. Update works only during Endless. It first destroys spawned objects that are gone,
 * inactive or behind the runner. Then, once the unscaled distance reaches the next mark, it moves
 * the mark and calls PlaceNext. PlaceNext filters m_Placeholders through CanPlace, which checks
 * the PickupManager lookup, the per-run count against a cap that OverrideMaxPickups can replace,
 * the daily word state and every registered delegate. It then builds a bare tagged object carrying
 * a PickupBase at the chosen spot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the special pickups (daily word letters, hunt tokens) in the run. Every m_Spacing units a
/// pickup that has not reached its per-run maximum and that no delegate blocks is put in a random lane,
/// PickupManager.PlaceholderPickupSelectionRange ahead of the runner. Spawned pickups are removed once
/// collected or left behind.
/// </summary>
public class PlaceholderPickupMgr : SingletonMonoBehaviour<PlaceholderPickupMgr>
{
    [Serializable]
    public class PlaceholderPickup
    {
        public ePickups m_Pickup;
        /// <summary>
        /// This is the default cap, used only when OverrideMaxPickups has set no value for the same
        /// type; a cap of zero stops the type from being placed.
        /// </summary>
        public int m_MaxPerRun = 1;
    }

    [SerializeField]
    private PlaceholderPickup[] m_Placeholders = new PlaceholderPickup[0];
    [SerializeField]
    private float m_Spacing = 150.0f;
    [SerializeField]
    private float m_RemoveDistanceBehind = 20.0f;

    private List<IPickupSelectionDelegate> m_Delegates = new List<IPickupSelectionDelegate>();
    /// <summary>
    /// OnGameStateBegan never clears this, so an override stays in force for later runs.
    /// </summary>
    private Dictionary<ePickups, int> m_MaxOverrides = new Dictionary<ePickups, int>();
    /// <summary>
    /// A type with no entry counts as zero placed, because TryGetValue leaves the out value at 0.
    /// </summary>
    private Dictionary<ePickups, int> m_PlacedThisRun = new Dictionary<ePickups, int>();
    private List<PickupBase> m_Spawned = new List<PickupBase>();
    /// <summary>
    /// This starts at zero, so the first Endless frame would try a placement unless an Intro or
    /// MainMenu state has already set it to m_Spacing.
    /// </summary>
    private float m_NextPlacementDistance;

    public void AddPickupDelegate(IPickupSelectionDelegate pDelegate)
    {
        if (!m_Delegates.Contains(pDelegate))
        {
            m_Delegates.Add(pDelegate);
        }
    }

    public void OverrideMaxPickups(ePickups pPickup, int pMax)
    {
        // A later call for the same type replaces the earlier value, and the next CanPlace check
        // uses it.
        m_MaxOverrides[pPickup] = pMax;
    }

    public void Start()
    {
        // GameController's singleton must already exist when Start runs.
        SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += OnGameStateBegan;
    }

    private void OnGameStateBegan(GameController.State pOldState, GameController.State pNewState)
    {
        if (pNewState == GameController.State.Intro || pNewState == GameController.State.MainMenu)
        {
            m_PlacedThisRun.Clear();
            m_NextPlacementDistance = m_Spacing;
            ClearSpawned();
        }
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.Endless)
        {
            return;
        }

        MiderelController lMiderel = SingletonMonoBehaviour<MiderelController>.Instance;
        // Old objects are cleared before any placement, so a pickup placed this frame is never
        // removed in the same frame.
        RemoveFinished(lMiderel.GetMiderelCollisionFront().z - m_RemoveDistanceBehind);

        if (lMiderel.DistanceUnscaled >= m_NextPlacementDistance)
        {
            // The next mark is based on the actual distance rather than the old mark, so a long
            // frame never queues extra placements. For example, mark 150 and distance 162 give a
            // next mark of 312. The mark moves even when PlaceNext finds no candidate, so a
            // blocked slot is skipped rather than retried.
            m_NextPlacementDistance = lMiderel.DistanceUnscaled + m_Spacing;
            PlaceNext(lMiderel);
        }
    }

    private void PlaceNext(MiderelController pMiderel)
    {
        List<PlaceholderPickup> lCandidates = new List<PlaceholderPickup>();
        for (int i = 0; i < m_Placeholders.Length; ++i)
        {
            if (CanPlace(m_Placeholders[i].m_Pickup, m_Placeholders[i].m_MaxPerRun))
            {
                lCandidates.Add(m_Placeholders[i]);
            }
        }

        if (lCandidates.Count == 0)
        {
            return;
        }

        // The pick is uniform over entries, so a type listed twice in m_Placeholders is twice as
        // likely to be chosen.
        ePickups lType = lCandidates[UnityEngine.Random.Range(0, lCandidates.Count)].m_Pickup;
        Pickup lPickup = SingletonMonoBehaviour<PickupManager>.Instance.FindPickup(lType);

        Vector3 lPosition = pMiderel.FloorPosition;
        // Random.Range with int bounds excludes the upper bound, so it yields 0, 1 or 2;
        // subtracting 1 gives -1, 0 or 1 lane widths. For example, 2 gives x = LaneWidth.
        lPosition.x = (UnityEngine.Random.Range(0, 3) - 1) * pMiderel.LaneWidth;
        lPosition.y += SingletonMonoBehaviour<PickupManager>.Instance.m_PickupYOffset;
        lPosition.z = pMiderel.GetMiderelCollisionFront().z + SingletonMonoBehaviour<PickupManager>.Instance.PlaceholderPickupSelectionRange;

        GameObject lObject = new GameObject(lPickup.m_Name);
        // The tag is how PickupManager names the pickup; Unity throws if the name is not a tag
        // defined in the project.
        lObject.tag = lPickup.m_Name;
        lObject.layer = (int)GameController.GameLayers.Collectable;
        lObject.transform.position = lPosition;
        // AddComponent on an active object runs Awake and OnEnable at once, so the new PickupBase
        // registers with PickupManager here.
        m_Spawned.Add(lObject.AddComponent<PickupBase>());

        int lPlaced;
        m_PlacedThisRun.TryGetValue(lType, out lPlaced);
        // The count rises when a pickup is placed, not when it is collected.
        m_PlacedThisRun[lType] = lPlaced + 1;
    }

    private bool CanPlace(ePickups pPickup, int pMax)
    {
        if (SingletonMonoBehaviour<PickupManager>.Instance.FindPickup(pPickup) == null)
        {
            return false;
        }

        int lMax;
        if (!m_MaxOverrides.TryGetValue(pPickup, out lMax))
        {
            lMax = pMax;
        }

        int lPlaced;
        m_PlacedThisRun.TryGetValue(pPickup, out lPlaced);
        if (lPlaced >= lMax)
        {
            return false;
        }

        // Letters are only worth placing while the daily word still has letters to find.
        if (pPickup == ePickups.LetterPickup && !SingletonMonoBehaviour<LetterPickupManager>.Instance.WordActive)
        {
            return false;
        }

        // Delegates are asked last, only about types that pass every other test; the first one
        // that blocks ends the check.
        for (int i = 0; i < m_Delegates.Count; ++i)
        {
            if (m_Delegates[i].BlockPickupPlacement(pPickup))
            {
                return false;
            }
        }

        return true;
    }

    private void RemoveFinished(float pBehindZ)
    {
        // The loop runs backwards so that RemoveAt does not shift entries that are still to be
        // visited.
        for (int i = m_Spawned.Count - 1; i >= 0; --i)
        {
            PickupBase lPickup = m_Spawned[i];
            // The null test also catches objects destroyed elsewhere, because Unity treats
            // destroyed objects as null.
            if (lPickup == null || !lPickup.gameObject.activeSelf || lPickup.m_Transform.position.z < pBehindZ)
            {
                if (lPickup != null)
                {
                    // Destroy takes effect at the end of the frame, but the entry leaves the list
                    // at once.
                    Destroy(lPickup.gameObject);
                }
                m_Spawned.RemoveAt(i);
            }
        }
    }

    private void ClearSpawned()
    {
        for (int i = 0; i < m_Spawned.Count; ++i)
        {
            if (m_Spawned[i] != null)
            {
                Destroy(m_Spawned[i].gameObject);
            }
        }
        m_Spawned.Clear();
    }
}
