using UnityEngine;

/// <summary>
/// Knows whether any renderer below it was drawn in the last frame; children report through
/// CameraCullHackScript.
/// </summary>
public class CameraCullController : MonoBehaviour
{
    private int m_LastVisibleFrame = -1;

    public bool IsVisible
    {
        get { return m_LastVisibleFrame >= Time.frameCount - 1; }
    }

    public void OnWillRenderObject()
    {
        m_LastVisibleFrame = Time.frameCount;
    }
}
