using UnityEngine;
using EvneDor;

/// <summary>
/// Manages the interfacing of network connectivity with the properties of Managed buttons,
/// and possibly other UI features. For example, can disable buttons which require network access
/// when no network access is available.
/// </summary>
public class UIConnectivityBridge : SingletonMonoBehaviour<UIConnectivityBridge>
{
	// Properties
	[Tooltip("Names of Managed buttons which should be disabled when offline")]
	public string[] OnlineOnlyButtons = new string[0];
	
	// Methods
	void Start()
	{
	}
	
	/// <summary>
	/// Polls each frame until the monitor exists, subscribes once, then disables itself so Update
	/// stops and the handlers are never added twice.
	/// </summary>
	void Update()
	{
		// must wait until the ConnectivityMonitor is set up by FFStart
		if (EvneDor.ConnectivityMonitor.Primary != null) {
			EvneDor.ConnectivityMonitor.Primary.OnConnectionUp += OnConnectionUp;
			EvneDor.ConnectivityMonitor.Primary.OnConnectionDown += OnConnectionDown;
			this.enabled = false;
		}
	}
	
	public void OnConnectionUp( EvneDor.BasicFuzzNetter fuzznet) {
		EnableAllButtons( true);
	}
		
	public void OnConnectionDown(EvneDor.BasicFuzzNetter fuzznet) {
		EnableAllButtons( false);
	}
	
	/// <summary>
	/// Names that match no Managed button are logged and skipped, so one bad entry does not stop
	/// the rest from being switched.
	/// </summary>
	private void EnableAllButtons( bool enabled) {
		for (int i=0; i < OnlineOnlyButtons.Length; i++) {
			UIButton b = UI.Instance.GetButton( OnlineOnlyButtons[i]);
			if (b == null) {
				Debug.LogError( string.Format("[Connectivity] Error while attempting to "+ (enabled? "enable" : "disable") +" button. No such Managed button '{0}'.", OnlineOnlyButtons[i]));
				continue;
			}
			EnableButton( b, enabled);
		}
	}
	
	/// <summary>
	/// Enables or disables the button's collider, which requires the button have a BoxCollider2D.
	/// </summary>
	public static void EnableButton( UIButton button, bool enabled) {
		// distill the target button settings to those which cause OnEnable to be called when set
		bool wasActive = button.gameObject.activeInHierarchy;
		// set necessary for the colliders to be set without triggering the scripts
		if (wasActive) {
			// Deactivating first means the collider change happens while the object is inactive;
			// reactivating afterwards runs OnEnable with the new collider state.
			button.gameObject.SetActive( false);
		}
		
		// set whether the button's collider is enabled
		(button.gameObject.GetComponent<BoxCollider2D>()).enabled = enabled;
		
		// Only objects that were active are reactivated, so an already hidden button stays hidden.
		if (wasActive) {
			// this order of operations seems to make the button colliders work properly
			button.gameObject.SetActive( true); 
		}
	}
}
