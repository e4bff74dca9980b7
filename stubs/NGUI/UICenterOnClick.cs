// Stand-in for NGUI's UICenterOnClick: a click on a scroll view's item centres the view on it.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		UICenterOnChild lCenter = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (lCenter != null && lCenter.enabled)
		{
			lCenter.CenterOn(transform);
		}
	}
}
