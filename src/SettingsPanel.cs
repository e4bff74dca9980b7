/*
 * Animates a settings toggle's slider towards 0 (off) or 1 (on). SetToggle chooses the target,
 * either animated or snapped instantly, and Update moves the slider value by toggleSliderSpeed per
 * unscaled second until it reaches the target.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour 
{

    public UILabel name;
    public UISprite icon;
    public UISprite iconSnug;
    public UISprite mainBG;
	
    [Header("-Toggle-")]
    public UIButton toggle;
    public UISlider toggleSlider;
    [SerializeField]
    private float toggleSliderSpeed = 0f;
	
    [Header("-Button-")]
    public UIButton button;
    public UISprite tick;
    public UISprite buttonBG;
    public UILabel buttonText;
	
    private float _toggleTarget = 0f;
    private float _toggleValue = 0f;
	
	public void SetToggle( bool pActivated, bool pAnimate )
	{
		float value = ( pActivated ) ? 1f : 0f;
		// An animated call with an unchanged target does nothing; a non-animated call always
		// snaps.
		if( value != _toggleTarget || !pAnimate )
		{
			_toggleTarget = value;
			if( pAnimate )
			{
				// Animation starts from the slider's current position.
				_toggleValue = toggleSlider.value;
			}
			else
			{
                _toggleValue = ((_toggleTarget = (pActivated ? 1 : 0)));
				toggleSlider.value = ( pActivated ) ? 1f : 0f;				
			}
		}
	}

	private void Update() 
	{
		if( _toggleValue < _toggleTarget )
		{
			// Steps are clamped so the value never overshoots, e.g. speed 4 and a 0.1 s frame give
			// 0.4 per frame. With the default speed of 0 the slider never moves.
			_toggleValue += toggleSliderSpeed * Time.unscaledDeltaTime;
			if( _toggleValue > _toggleTarget )
			{
				_toggleValue = _toggleTarget;
			}
			toggleSlider.value = _toggleValue;
		}
		else if( _toggleValue > _toggleTarget )
		{
			_toggleValue -= toggleSliderSpeed * Time.unscaledDeltaTime;
			if( _toggleValue < _toggleTarget )
			{
				_toggleValue = _toggleTarget;
			}
			toggleSlider.value = _toggleValue;
		}
	}
}
