using UnityEngine;

/// <summary>
/// The model of a breakable track object: its whole and its broken form.
/// </summary>
public class BreakableObjectModel : MonoBehaviour
{
	public GameObject original;
	public GameObject broken;
}
