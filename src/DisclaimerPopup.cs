/*
 * Declares a singleton UI screen that reports Disclaimer as its screen name.
 */
using UnityEngine;

public class DisclaimerPopup : UISingletonScreen<DisclaimerPopup> {

	protected override string m_ScreenName {
		get {
			return "Disclaimer";
		}
	}
}
