using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace EvneDor
{
	/// <summary>
	/// Converts between MiniJSON object graphs (dictionaries, lists, long, double, bool, string) and
	/// plain classes with public fields. A "$classname" entry names the concrete class, which lets
	/// arrays of abstract packages round-trip.
	/// </summary>
	public static class EvneDorTools
	{
		private const string kClassName = "$classname";

		/// <summary>
		/// pType is the type expected where no "$classname" says otherwise; without either, the JSON
		/// value is returned as it is.
		/// </summary>
		public static object ConvertObject(object pJson, Type pType = null)
		{
			if (pJson == null)
			{
				return null;
			}

			Dictionary<string, object> lDict = pJson as Dictionary<string, object>;
			if (lDict != null)
			{
				object lClassName;
				if (lDict.TryGetValue(kClassName, out lClassName))
				{
					pType = Type.GetType((string)lClassName, true);
				}
				if (pType == null || pType == typeof(object))
				{
					return lDict;
				}

				object lResult = Activator.CreateInstance(pType);
				foreach (FieldInfo lField in pType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object lValue;
					if (lDict.TryGetValue(lField.Name, out lValue))
					{
						lField.SetValue(lResult, ConvertObject(lValue, lField.FieldType));
					}
				}
				return lResult;
			}

			List<object> lList = pJson as List<object>;
			if (lList != null)
			{
				Type lElementType = (pType != null && pType.IsArray) ? pType.GetElementType() : typeof(object);
				Array lArray = Array.CreateInstance(lElementType, lList.Count);
				for (int i = 0; i < lList.Count; i++)
				{
					lArray.SetValue(ConvertObject(lList[i], lElementType), i);
				}
				return lArray;
			}

			if (pType == null || pType == typeof(object) || pType.IsInstanceOfType(pJson))
			{
				return pJson;
			}
			if (pType.IsEnum)
			{
				return pJson is string ? Enum.Parse(pType, (string)pJson) : Enum.ToObject(pType, pJson);
			}
			return Convert.ChangeType(pJson, pType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The reverse of ConvertObject: each class becomes a dictionary of its public fields plus
		/// "$classname".
		/// </summary>
		public static object ToJsonObject(object pObject)
		{
			if (pObject == null || pObject is string || pObject.GetType().IsPrimitive)
			{
				return pObject;
			}
			if (pObject is Enum)
			{
				return pObject.ToString();
			}

			IList lList = pObject as IList;
			if (lList != null)
			{
				List<object> lResult = new List<object>(lList.Count);
				for (int i = 0; i < lList.Count; i++)
				{
					lResult.Add(ToJsonObject(lList[i]));
				}
				return lResult;
			}

			Type lType = pObject.GetType();
			Dictionary<string, object> lDict = new Dictionary<string, object>();
			lDict[kClassName] = lType.FullName;
			foreach (FieldInfo lField in lType.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				lDict[lField.Name] = ToJsonObject(lField.GetValue(pObject));
			}
			return lDict;
		}
	}
}
