using UnityEngine;

/// <summary>
/// Sits on a theme's start line model and plays that theme's ambience while the menu shows it.
/// </summary>
public class StartLineModelController : MonoBehaviour
{
    [SerializeField]
    private AudioSource m_AmbienceSource;

    public void PlayAmbience(ResourceMan.Context pThemeContext)
    {
        if (m_AmbienceSource != null)
        {
            m_AmbienceSource.loop = true;
            m_AmbienceSource.Play();
        }
    }
}
