/*
 * Adds an AnimationCurve extension that smooths every key's tangents, using a weight of zero.
 */
using UnityEngine;

public static class AnimationCurve_SmoothAllTangents
{
	public static void SmoothAllTangents(this AnimationCurve pCurve)
	{
		for (int i = 0; i < pCurve.length; i++)
		{
			pCurve.SmoothTangents(i, 0f);
		}
	}
}
