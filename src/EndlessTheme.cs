using System;
using UnityEngine;

/// <summary>
/// A theme of the endless run: its start line model and its sub-themes (variants of one look).
/// </summary>
[Serializable]
public class EndlessTheme
{
	public string name;

	[ResourceMan.ResManAsset("Prefabs/Intro", ".prefab")]
	public string introModel;
	public Vector3 introPos;
	public Vector3 introRot;

	public EndlessSubTheme[] subThemes = new EndlessSubTheme[0];
}
