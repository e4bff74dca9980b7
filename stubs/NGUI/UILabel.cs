// Stand-in for NGUI's UILabel: keeps the text it is given.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
