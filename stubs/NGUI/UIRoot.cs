// Stand-in for NGUI's UIRoot: the top of the UI, sized to a fixed height in UI units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return manualHeight; }
	}
}
