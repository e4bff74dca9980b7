/*
 * A screen that shows a theme's localised name over a gradient background and fades out when
 * hidden. Setup fills the colours and text from the sub-theme's popup data and starts the camera's
 * FollowTransition for the fade time. ShowMenu forces full opacity, while HideMenu defers the real
 * hide to TweenFinishedCallback whenever a tween exists.
 */
using UnityEngine;

public class ThemeNamePopup : UISingletonScreen<ThemeNamePopup> 
{
	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}

	[SerializeField]
	private UISprite	m_BackgroundSprite;

	[SerializeField]
	private UILabel		m_ThemeName;

	[SerializeField]
	private UIPanel		m_RootPanel;

	[SerializeField]
	private TweenAlpha	m_RootTween;

	[SerializeField]
	private float		m_FadeTime = 2f;

	public override void ShowMenu()
	{
		// The fade tween is stopped so that it cannot lower the alpha again after the panel is
		// reset to 1.
		if (m_RootTween != null)
		{
			m_RootTween.enabled = false;	
		}

		if (m_RootPanel != null)
		{
			m_RootPanel.alpha = 1.0f;
		}

		base.ShowMenu();
		
	}
	public override void HideMenu()
	{
		// The alpha tween is restarted from its beginning, and the base hide then waits for
		// TweenFinishedCallback; without a tween the screen hides at once.
		if (m_RootTween != null)
		{
			m_RootTween.PlayForward();
			m_RootTween.ResetToBeginning();
			m_RootTween.PlayForward();
			m_RootTween.enabled = true;
		}
		else
		{
			base.HideMenu();
		}
	}

	public void TweenFinishedCallback()
	{
		base.HideMenu();
	}

	public void Setup(EndlessThemeDescriptor lTheme)
	{
		EndlessSubTheme lEndlessTheme = lTheme.GetSubTheme(SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage);
		ThemeNamePopupData lPopupData = lEndlessTheme.themeNamePopupData;

		m_BackgroundSprite.gradientTop = lPopupData.gradientTop;
		m_BackgroundSprite.gradientBottom = lPopupData.gradientBottom;
		m_BackgroundSprite.color = lPopupData.tint;

		m_ThemeName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lEndlessTheme.localisedNameId);

		SingletonMonoBehaviour<CameraController>.Instance.BeginUse("FollowTransition", m_FadeTime);
	}
}
