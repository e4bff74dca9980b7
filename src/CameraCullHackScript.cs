/*
 * Forwards this object's will-render callback to the CameraCullController found on itself or a
 * parent in Awake.
 */
using UnityEngine;

public class CameraCullHackScript : MonoBehaviour {
	private CameraCullController parentController;

	void Awake(){
		parentController = gameObject.GetComponentInParent<CameraCullController> ();
	}

	public void OnWillRenderObject(){
		parentController.OnWillRenderObject ();
	}
}
