using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// The content of a prefab kept as JSON beside its path: name, tag, layer, components (by type
	/// name, with member values as text) and children. Vector members are written "x,y,z".
	/// </summary>
	[Serializable]
	public class PrefabDescription
	{
		[Serializable]
		public class Member
		{
			public string name;
			public string value;
		}

		[Serializable]
		public class ComponentDescription
		{
			public string type;
			public Member[] members = new Member[0];
		}

		public string name;
		public string tag;
		public int layer;
		public ComponentDescription[] components = new ComponentDescription[0];
		public PrefabDescription[] children = new PrefabDescription[0];

		/// <summary>
		/// The prefab is the Resources asset at the path (an asset is outside the scene, so its
		/// components only wake in the copies made from it), filled from the description.
		/// </summary>
		public static GameObject BuildTemplate(string pJson, string pResourcePath)
		{
			PrefabDescription lDescription = JsonUtility.FromJson<PrefabDescription>(pJson);
			GameObject lPrefab = (GameObject)Resources.Load(pResourcePath, typeof(GameObject));
			if (!string.IsNullOrEmpty(lDescription.name))
			{
				lPrefab.name = lDescription.name;
			}
			lDescription.Apply(lPrefab);
			return lPrefab;
		}

		/// <summary>
		/// Children come first, so members may refer to them.
		/// </summary>
		private void Apply(GameObject pObject)
		{
			if (!string.IsNullOrEmpty(tag))
			{
				pObject.tag = tag;
			}
			pObject.layer = layer;

			for (int i = 0; i < children.Length; ++i)
			{
				GameObject lChild = new GameObject(children[i].name);
				lChild.transform.parent = pObject.transform;
				lChild.transform.localPosition = Vector3.zero;
				children[i].Apply(lChild);
			}

			for (int i = 0; i < components.Length; ++i)
			{
				Type lType = FindType(components[i].type);
				if (lType == null)
				{
					Debug.LogError("[ResMan] Unknown component type in prefab description: " + components[i].type);
					continue;
				}
				Component lComponent = pObject.GetComponent(lType);
				if (lComponent == null)
				{
					lComponent = pObject.AddComponent(lType);
				}
				for (int j = 0; j < components[i].members.Length; ++j)
				{
					SetMember(lComponent, components[i].members[j]);
				}
			}
		}

		private static Type FindType(string pName)
		{
			Type lType = typeof(PrefabDescription).Assembly.GetType(pName);
			if (lType == null)
			{
				lType = typeof(GameObject).Assembly.GetType("UnityEngine." + pName);
			}
			return lType;
		}

		private static void SetMember(object pTarget, Member pMember)
		{
			const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type lType = pTarget.GetType(); lType != null; lType = lType.BaseType)
			{
				FieldInfo lField = lType.GetField(pMember.name, kFlags | BindingFlags.DeclaredOnly);
				if (lField != null)
				{
					lField.SetValue(pTarget, Parse(pMember.value, lField.FieldType, (Component)pTarget));
					return;
				}
				PropertyInfo lProperty = lType.GetProperty(pMember.name, kFlags | BindingFlags.DeclaredOnly);
				if (lProperty != null && lProperty.CanWrite)
				{
					lProperty.SetValue(pTarget, Parse(pMember.value, lProperty.PropertyType, (Component)pTarget), null);
					return;
				}
			}
			Debug.LogError("[ResMan] No member " + pMember.name + " on " + pTarget.GetType().Name);
		}

		/// <summary>
		/// A reference member's value is the path of an object under the component's own ("." for
		/// itself); the member gets that object, its transform or its component of the member's type.
		/// A data asset (ScriptableObject) member's value is the asset's JSON.
		/// </summary>
		private static object Parse(string pValue, Type pType, Component pOwner)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(pType))
			{
				ScriptableObject lAsset = ScriptableObject.CreateInstance(pType);
				JsonUtility.FromJsonOverwrite(pValue, lAsset);
				return lAsset;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(pType))
			{
				Transform lTransform = pValue == "." ? pOwner.transform : pOwner.transform.Find(pValue);
				if (lTransform == null || pType == typeof(Transform))
				{
					return lTransform;
				}
				return pType == typeof(GameObject) ? (object)lTransform.gameObject : lTransform.GetComponent(pType);
			}
			if (pType == typeof(Vector3))
			{
				string[] lParts = pValue.Split(',');
				return new Vector3(ParseFloat(lParts[0]), ParseFloat(lParts[1]), ParseFloat(lParts[2]));
			}
			if (pType.IsEnum)
			{
				return Enum.Parse(pType, pValue);
			}
			return Convert.ChangeType(pValue, pType, CultureInfo.InvariantCulture);
		}

		private static float ParseFloat(string pValue)
		{
			return float.Parse(pValue.Trim(), CultureInfo.InvariantCulture);
		}
	}
}
