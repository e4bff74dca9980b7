using System.Collections;
using UnityEngine;

/// <summary>
/// The start line door and the intro that leads into a run. The door's material shows how far the
/// track pools are built. When the game enters Intro the intro cutscene plays, the crafted-pickup HUD
/// is brought in part way through, and at the end the camera follows the runner and the run starts.
/// </summary>
public class IntroController : MonoBehaviour
{
    [SerializeField]
    private Material m_DoorMaterial;
    [SerializeField]
    private string m_DoorProgressProperty = "_Progress";
    [SerializeField]
    private Animation m_DoorAnimation;
    [SerializeField]
    private string m_IntroCutscene = "Intro";
    [SerializeField]
    private float m_IntroTime = 3.0f;
    [SerializeField]
    private float m_ShowCraftingHudTime = 1.0f;

    private Coroutine m_IntroRoutine;

    public void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += OnGameStateBegan;
    }

    public void SetDoorMaterialProgress(float pProgress)
    {
        if (m_DoorMaterial != null)
        {
            m_DoorMaterial.SetFloat(m_DoorProgressProperty, pProgress);
        }
    }

    /// <summary>
    /// The door animates while the track is being prepared.
    /// </summary>
    public void Animate(bool pAnimate)
    {
        if (m_DoorAnimation == null)
        {
            return;
        }

        if (pAnimate)
        {
            m_DoorAnimation.Play();
        }
        else
        {
            m_DoorAnimation.Stop();
        }
    }

    private void OnGameStateBegan(GameController.State pOldState, GameController.State pNewState)
    {
        if (m_IntroRoutine != null)
        {
            StopCoroutine(m_IntroRoutine);
            m_IntroRoutine = null;
        }

        if (pNewState == GameController.State.Intro)
        {
            m_IntroRoutine = StartCoroutine(PlayIntro());
        }
    }

    private IEnumerator PlayIntro()
    {
        SingletonMonoBehaviour<MiderelController>.Instance.ControlState = (int)MiderelController.eState.Cutscene;
        SingletonMonoBehaviour<CutsceneManager>.Instance.PlayCutscene(m_IntroCutscene, true, true);

        yield return new WaitForSeconds(m_ShowCraftingHudTime);
        UISingletonScreen<HUDEndlessPage>.Instance.m_CraftingHud.OnIntroShowCraftingHud();

        yield return new WaitForSeconds(Mathf.Max(0.0f, m_IntroTime - m_ShowCraftingHudTime));
        m_IntroRoutine = null;

        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<CameraController>.Instance.BeginUse("Follow");
        SingletonMonoBehaviour<GameController>.Instance.StartEndless();
    }
}
