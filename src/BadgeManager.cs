using UnityEngine;

/// <summary>
/// Holds the badge prefab and the badge data types that badge components attach.
/// </summary>
public class BadgeManager : SingletonMonoBehaviour<BadgeManager>
{
	public enum EBadgeType
	{
		Basic,
	}

	public class ScreenButtonReferenceWithCallback
	{
		/// <summary>
		/// Counts the reasons a screen button shows its badge.
		/// </summary>
		public class ScreenButtonReference
		{
			public int RefCount;

			public bool IsActive = true;
		}
	}

	public GameObject basicBadge;
}
