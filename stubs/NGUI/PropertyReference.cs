// Stand-in for NGUI's PropertyReference: a named field or property of a component, read and written by reflection.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PropertyReference
{
	private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	[SerializeField] private Component mTarget;
	[SerializeField] private string mName;

	public PropertyReference()
	{
	}

	public PropertyReference(Component target, string fieldName)
	{
		mTarget = target;
		mName = fieldName;
	}

	public Component target
	{
		get { return mTarget; }
		set { mTarget = value; }
	}

	public string name
	{
		get { return mName; }
		set { mName = value; }
	}

	public bool isValid
	{
		get { return mTarget != null && !string.IsNullOrEmpty(mName); }
	}

	public Type GetPropertyType()
	{
		if (!isValid)
		{
			return typeof(void);
		}
		PropertyInfo lProperty = mTarget.GetType().GetProperty(mName, Flags);
		if (lProperty != null)
		{
			return lProperty.PropertyType;
		}
		FieldInfo lField = mTarget.GetType().GetField(mName, Flags);
		return lField != null ? lField.FieldType : typeof(void);
	}

	public object Get()
	{
		if (!isValid)
		{
			return null;
		}
		PropertyInfo lProperty = mTarget.GetType().GetProperty(mName, Flags);
		if (lProperty != null && lProperty.CanRead)
		{
			return lProperty.GetValue(mTarget, null);
		}
		FieldInfo lField = mTarget.GetType().GetField(mName, Flags);
		return lField != null ? lField.GetValue(mTarget) : null;
	}

	/// <summary>Writes the value, converted to the member's type (anything to string, numbers and strings between each other); false if it cannot.</summary>
	public bool Set(object value)
	{
		if (!isValid)
		{
			return false;
		}
		Type lType = GetPropertyType();
		if (lType == typeof(void) || !Convert(ref value, lType))
		{
			return false;
		}
		PropertyInfo lProperty = mTarget.GetType().GetProperty(mName, Flags);
		if (lProperty != null)
		{
			if (!lProperty.CanWrite)
			{
				return false;
			}
			lProperty.SetValue(mTarget, value, null);
			return true;
		}
		mTarget.GetType().GetField(mName, Flags).SetValue(mTarget, value);
		return true;
	}

	private static bool Convert(ref object value, Type to)
	{
		if (value == null)
		{
			return !to.IsValueType;
		}
		if (to.IsAssignableFrom(value.GetType()))
		{
			return true;
		}
		if (to == typeof(string))
		{
			value = value.ToString();
			return true;
		}
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to))
		{
			try
			{
				value = System.Convert.ChangeType(value, to, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	public override string ToString()
	{
		return isValid ? mTarget.GetType().Name + "." + mName : "[none]";
	}
}
