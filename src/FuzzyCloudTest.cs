using UnityEngine;


// This class works with both Everyplay (video recoding) and Performance Detector, so non-standard Android hardware 
// can be automatically excluded from the approved device list. Performance Detector can always be used to check devices
// but Everyplay only works on approved devices, so this class may need to be skipped when running on some hardware
public class FuzzyEveryplayHelper : MonoBehaviour
{
	bool m_EveryplayReady;
	bool m_PerformanceDetectorReady;

	#region DEBUG

	FuzzEveryplayTest m_TestGUI;

	#endregion

	void Start()
	{
		// Start removes this component, so the readiness callbacks and initialisation below have
		// no effect while this line stays.
		Destroy(this);
	}

	// We can't be sure of what order the events will be called in GameObject creation, so the function
	// waits for both to be completed before trying to initialise
	void OnPerformanceDetectionComplete()
	{
		Debug.Log("[Everyplay] Performance Detection complete ");
		m_PerformanceDetectorReady = true;
		TryInitialise();
	}

	void OnEveryplayReady(bool enabled)
	{
		Debug.Log("[Everyplay] Everyplay Ready");
		// Stores the flag passed in rather than true, so a disabled Everyplay keeps initialisation
		// from ever running.
		m_EveryplayReady = enabled;
		TryInitialise();
	}

	void TryInitialise()
	{
		// Both flags must be set; the order in which the two callbacks arrive does not matter.
		if (m_EveryplayReady && m_PerformanceDetectorReady)
		{
		}
	}

	void Initialise()
	{
		#region EXTRAS

		// Debug HUD
		m_TestGUI = gameObject.AddComponent< FuzzEveryplayTest >();
		// The test overlay starts hidden and is only shown through the debug-menu toggle
		// registered next.
		m_TestGUI.enabled = false;
		MoonBug.AddFunction( -1, "Everyplay HUD", ToggleEveryplayHud );

		#endregion
	}

	void ToggleEveryplayHud()
	{
		m_TestGUI.enabled = !m_TestGUI.enabled;
	}
}

public class FuzzEveryplayTest : MonoBehaviour
{
	public bool showUploadStatus = true;
}
