/*
 * Each frame, keeps this object at a fixed distance from a target, raised by height, and turns it
 * to face along the offset toward the target.
 */
using UnityEngine;

public class FollowGameObject : MonoBehaviour {

	public Transform followGameObject;
	public float distance;
	public float height=1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 heightVector = new Vector3(0, height, 0);
		// This is the offset from the target with height removed, and normalizing it lets distance
		// alone set the range.
		Vector3 v = transform.localPosition - heightVector - followGameObject.localPosition ;
		v.Normalize();
		transform.localPosition = followGameObject.localPosition + v * distance + heightVector ;

		// The object looks along the reversed offset, toward the target.
		transform.localRotation = Quaternion.LookRotation(- v);
	}

	public void SetInitialPositionAndOrientation(){
		if (followGameObject != null) {
			transform.localRotation = followGameObject.localRotation;
			transform.localPosition = followGameObject.localPosition;
			transform.localPosition += followGameObject.forward * distance + new Vector3 (0, height, 0);
		}
	}
}
