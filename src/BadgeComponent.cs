/*
 * Shows a count badge on a UI widget. AttachBadge instantiates the badge manager's prefab under a
 * parent widget, binds its label to BadgeCount from the shared button reference, and anchors it to
 * a chosen corner. Update re-anchors the badge every frame and destroys it once the count reads
 * zero. The scale tween runs only while a badge exists, and a click while active fires OnClear
 * once.
 */
using UnityEngine;

using System;

using BrivaRo;

public class BadgeComponent : MonoBehaviour {
#region members
    public EBadgeLocation m_badgeLocation = EBadgeLocation.TopRight;
    public string BadgeIdentifier;
    public int xOffset = 0;
    public int yOffset = 0;
    public TweenScale m_scaleComponent;
    
    private BadgeManager.ScreenButtonReferenceWithCallback.ScreenButtonReference _badgeRef = null;
    private GameObject m_badgeInstance = null;

    public Action<BadgeComponent> OnClear = null;
    private bool _isActive = false;
#endregion

#region properties
    /// <summary>
    /// With no reference attached only the local flag counts; with one, both the flag and the
    /// reference must be active.
    /// </summary>
    public bool IsActive { get { return (_badgeRef == null || _badgeRef.IsActive) && _isActive; } }
    public int BadgeCount { get { return ( _badgeRef!=null ) ? _badgeRef.RefCount : 0; } }

#endregion

#region init and maintenance
    /// <summary>
    /// Falls back to the GameObject name when no identifier is set in the inspector.
    /// </summary>
    public void Awake() {
        if (string.IsNullOrEmpty(BadgeIdentifier))
            BadgeIdentifier = gameObject.name;
    }

    public void OnEnable()
    {
        UpdateBadgeAttachmentPosition();
        UpdateTweenState();
    }

    public bool HasBadge() {
        return m_badgeInstance!=null;
    }

    private void UpdateTweenState() {
        if (m_scaleComponent!=null) {
            if (gameObject.activeInHierarchy) {
                this.InvokeFrameFF("UpdateTweenState_NextFrame", 1);
            }
            else {
                UpdateTweenState_NextFrame();
            }
        }
    }

    private void UpdateTweenState_NextFrame() {
        m_scaleComponent.enabled = HasBadge();
    }
 #endregion

#region attaching/removal
    public void AttachBadge(UIWidget parent, BadgeManager.EBadgeType type, BadgeManager.ScreenButtonReferenceWithCallback.ScreenButtonReference badgeRef, bool isActive) {
        // Only one badge per component, and a location of None turns badges off.
        if (m_badgeInstance!=null || m_badgeLocation == EBadgeLocation.None)
            return;

        _badgeRef = badgeRef;
        _isActive = isActive;

        m_badgeInstance = Instantiate(SingletonMonoBehaviour<BadgeManager>.Instance.basicBadge) as GameObject;
        m_badgeInstance.SetLayerRecursive( parent.gameObject.layer );
        Generic.ObjectAttach(m_badgeInstance.transform, parent.transform);

        UpdateBadgeAttachmentPosition();

        PropertyReference sourceBinding = new PropertyReference(this, "BadgeCount");
        // Expects at least one PropertyBinding somewhere in the prefab, inactive children
        // included; the first one found is fed BadgeCount.
        m_badgeInstance.GetComponentsInChildren<PropertyBinding>(true)[0].source = sourceBinding;

        m_badgeInstance.SetActive(isActive);

        UpdateTweenState();
    }

    public void RemoveBadge() {
        if (m_badgeInstance!=null) {
            SingletonMonoBehaviour<UI>.Instance.DestroyItemNGUI(m_badgeInstance);
            UpdateTweenState();
        }
    }
#endregion

#region event handling
    public void OnClick() {
        if ( OnClear!=null && IsActive )
        {
            // OnClear is reset after firing, so a handler runs at most once unless it is assigned
            // again.
            OnClear(this);
            OnClear = null;
        }
    }
#endregion

#region local interface
    public void MakeActive(bool isActive) {
        if (m_badgeInstance!=null)
            m_badgeInstance.SetActive(isActive);

        _isActive = isActive;
        UpdateTweenState();
    }

    public void Update() {
        UpdateBadgeAttachmentPosition();

        // BadgeCount reads 0 both when the shared count drops to zero and when no reference is
        // set, so either case removes the badge.
        if (BadgeCount==0 && m_badgeInstance!=null) {
            Destroy(m_badgeInstance);
            m_badgeInstance = null;
            UpdateTweenState();
        }
    }

    private void UpdateBadgeAttachmentPosition() {
        if ( m_badgeInstance == null )
            return;

        UIWidget badgeWidget = m_badgeInstance.GetComponent<UIWidget>();
        int badgeWidth = badgeWidget.width;
        UIUtil.SetDepthFromParent( badgeWidget, 20 );

        // anchor badge to the chosen corner of its parent
        Transform parentTsfm = badgeWidget.transform.parent;
        badgeWidget.leftAnchor.target = parentTsfm;
        badgeWidget.rightAnchor.target = parentTsfm;
        badgeWidget.topAnchor.target = parentTsfm;
        badgeWidget.bottomAnchor.target = parentTsfm;

        // For a 40-pixel-wide badge, half the width is 20, so the edges sit at -20+xOffset and
        // 20+xOffset around the anchor point. The badge is centred on the corner, and a positive
        // yOffset moves it down.
        badgeWidget.leftAnchor.absolute = -(badgeWidth >> 1) + xOffset;
        badgeWidget.rightAnchor.absolute = (badgeWidth >> 1) + xOffset;
        badgeWidget.topAnchor.absolute = (badgeWidth >> 1) - yOffset;
        badgeWidget.bottomAnchor.absolute = -(badgeWidth >> 1) - yOffset;

        // A relative value of 1 picks the parent's right or top edge and 0 its left or bottom, so
        // BottomLeft gives 0 on all four anchors.
        badgeWidget.leftAnchor.relative = ( m_badgeLocation == EBadgeLocation.TopRight || m_badgeLocation == EBadgeLocation.BottomRight ) ? 1.0f : 0.0f ;
        badgeWidget.rightAnchor.relative = ( m_badgeLocation == EBadgeLocation.TopRight || m_badgeLocation == EBadgeLocation.BottomRight ) ? 1.0f : 0.0f ; 
        badgeWidget.topAnchor.relative = ( m_badgeLocation == EBadgeLocation.TopRight || m_badgeLocation == EBadgeLocation.TopLeft ) ? 1.0f : 0.0f ;
        badgeWidget.bottomAnchor.relative = ( m_badgeLocation == EBadgeLocation.TopRight || m_badgeLocation == EBadgeLocation.TopLeft ) ? 1.0f : 0.0f ;

        badgeWidget.UpdateAnchors();
    }
#endregion

#region data types
    /// <summary>
    /// None is -1, so the four corners number from 0.
    /// </summary>
    public enum EBadgeLocation{
        None =-1,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    };

#endregion
}
