using System.Collections.Generic;
using UnityEngine;

namespace FuzzBuzz
{
	/// <summary>
	/// Debug log and debug menu. Messages are kept for the log viewer and, when asked, written to
	/// the console; functions and toggles are registered under ids for the debug menu.
	/// </summary>
	public class MoonBug : MonoBehaviour
	{
		public delegate void CustomFunctionCallback();

		public delegate void CustomToggleCallback(bool pState);

		public enum eBehaviors
		{
			supervised,
			unsupervised,
		}

		private class MenuEntry
		{
			public string m_Name;
			public CustomFunctionCallback m_Function;
			public CustomToggleCallback m_Toggle;
			public bool m_ToggleState;
		}

		private const int kMaxLogLines = 500;

		private static List<string> s_Log = new List<string>();

		private static SortedDictionary<int, MenuEntry> s_Menu = new SortedDictionary<int, MenuEntry>();

		private static Dictionary<int, string> s_ApplicationData = new Dictionary<int, string>();

		private static int s_NextId;

		private static bool s_ExceptionPopup = true;

		private static eBehaviors s_Behavior = eBehaviors.unsupervised;

		public static void Log(string pMessage, bool pLogToConsole = true)
		{
			Keep("[Log] " + pMessage);
			if (pLogToConsole)
			{
				Debug.Log(pMessage);
			}
		}

		public static void LogWarning(string pMessage, bool pLogToConsole = true)
		{
			Keep("[Warning] " + pMessage);
			if (pLogToConsole)
			{
				Debug.LogWarning(pMessage);
			}
		}

		public static void LogError(string pMessage, bool pLogToConsole = true)
		{
			Keep("[Error] " + pMessage);
			if (pLogToConsole)
			{
				Debug.LogError(pMessage);
			}
		}

		/// <summary>
		/// Adds a debug menu function under pId, or under a new id when pId is -1; returns the id.
		/// </summary>
		public static int AddFunction(int pId, string pName, CustomFunctionCallback pCallback)
		{
			return AddEntry(pId, new MenuEntry { m_Name = pName, m_Function = pCallback });
		}

		public static int AddToggle(int pId, string pName, bool pState, CustomToggleCallback pCallback)
		{
			return AddEntry(pId, new MenuEntry { m_Name = pName, m_Toggle = pCallback, m_ToggleState = pState });
		}

		public static void RemoveFunction(int pId)
		{
			s_Menu.Remove(pId);
		}

		/// <summary>
		/// A line shown at the bottom of the log viewer, one per slot.
		/// </summary>
		public static void ApplicationData(int pSlot, string pText)
		{
			s_ApplicationData[pSlot] = pText;
		}

		public static void ExceptionPopup(bool pEnabled)
		{
			s_ExceptionPopup = pEnabled;
		}

		public static void State(eBehaviors pBehavior)
		{
			s_Behavior = pBehavior;
		}

		private static int AddEntry(int pId, MenuEntry pEntry)
		{
			if (pId == -1)
			{
				pId = s_NextId;
			}
			s_NextId = Mathf.Max(s_NextId, pId + 1);
			s_Menu[pId] = pEntry;
			return pId;
		}

		private static void Keep(string pLine)
		{
			s_Log.Add(pLine);
			if (s_Log.Count > kMaxLogLines)
			{
				s_Log.RemoveAt(0);
			}
		}
	}
}
