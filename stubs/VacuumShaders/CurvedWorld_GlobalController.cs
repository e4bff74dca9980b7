// Stands in for VacuumShaders Curved World's global controller: the world is not bent here, so a
// point's bent position is the point itself.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_GlobalController : MonoBehaviour
	{
		private static CurvedWorld_GlobalController s_Instance;

		/// <summary>
		/// The scene's controller, made on first use when the scene has none.
		/// </summary>
		public static CurvedWorld_GlobalController get
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<CurvedWorld_GlobalController>();
				}
				if (s_Instance == null)
				{
					s_Instance = new GameObject("CurvedWorld_GlobalController").AddComponent<CurvedWorld_GlobalController>();
				}
				return s_Instance;
			}
		}

		public Vector3 GetBendPoint(Vector3 pPoint)
		{
			return pPoint;
		}
	}
}
