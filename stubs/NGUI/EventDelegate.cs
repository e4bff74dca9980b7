// Stand-in for NGUI's EventDelegate: a target's method called by name (with parameters) or a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;

		[NonSerialized] public Type expectedType = typeof(void);
		[NonSerialized] private object mValue;

		public Parameter()
		{
		}

		public Parameter(UnityEngine.Object obj, string field)
		{
			this.obj = obj;
			this.field = field;
		}

		public Parameter(object val)
		{
			mValue = val;
		}

		public object value
		{
			get
			{
				if (mValue != null)
				{
					return mValue;
				}
				if (obj != null && !string.IsNullOrEmpty(field))
				{
					Type lType = obj.GetType();
					PropertyInfo lProperty = lType.GetProperty(field);
					if (lProperty != null)
					{
						return lProperty.GetValue(obj, null);
					}
					FieldInfo lField = lType.GetField(field);
					if (lField != null)
					{
						return lField.GetValue(obj);
					}
				}
				if (obj != null)
				{
					return obj;
				}
				if (expectedType != null && expectedType != typeof(void) && expectedType.IsValueType)
				{
					return Activator.CreateInstance(expectedType);
				}
				return null;
			}
			set
			{
				mValue = value;
			}
		}
	}

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[SerializeField] private Parameter[] mParameters;

	public bool oneShot = false;

	[NonSerialized] private Callback mCachedCallback;
	[NonSerialized] private MethodInfo mMethod;
	[NonSerialized] private bool mCached;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { Set(value, mMethodName); }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { Set(mTarget, value); }
	}

	public Parameter[] parameters
	{
		get
		{
			if (!mCached)
			{
				Cache();
			}
			return mParameters;
		}
	}

	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	private void Set(Callback call)
	{
		mCachedCallback = call;
		mMethod = null;
		mParameters = null;
		mCached = call != null;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}

	private void Set(MonoBehaviour target, string methodName)
	{
		mCachedCallback = null;
		mMethod = null;
		mCached = false;
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Finds the named method on the target (base types and non-public included) and sizes the parameters to it.</summary>
	private void Cache()
	{
		mCached = true;
		if (mCachedCallback != null || mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return;
		}
		int lWanted = mParameters != null ? mParameters.Length : -1;
		const BindingFlags lFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type lType = mTarget.GetType(); lType != null && mMethod == null; lType = lType.BaseType)
		{
			foreach (MethodInfo lMethod in lType.GetMethods(lFlags))
			{
				if (lMethod.Name == mMethodName && (mMethod == null || lMethod.GetParameters().Length == lWanted))
				{
					mMethod = lMethod;
				}
			}
		}
		if (mMethod == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return;
		}
		ParameterInfo[] lInfos = mMethod.GetParameters();
		if (mParameters == null || mParameters.Length != lInfos.Length)
		{
			mParameters = new Parameter[lInfos.Length];
			for (int i = 0; i < lInfos.Length; i++)
			{
				mParameters[i] = new Parameter();
			}
		}
		for (int i = 0; i < lInfos.Length; i++)
		{
			if (mParameters[i] == null)
			{
				mParameters[i] = new Parameter();
			}
			mParameters[i].expectedType = lInfos[i].ParameterType;
		}
	}

	public bool Execute()
	{
		// A copy whose target was remapped to another object resolves the method on that object.
		if (mCachedCallback != null && mTarget != null && !ReferenceEquals(mCachedCallback.Target, mTarget))
		{
			mCachedCallback = null;
			mCached = false;
		}
		if (!mCached)
		{
			Cache();
		}
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mMethod == null || mTarget == null)
		{
			return false;
		}
		object[] lArgs = null;
		if (mParameters.Length > 0)
		{
			lArgs = new object[mParameters.Length];
			for (int i = 0; i < lArgs.Length; i++)
			{
				lArgs[i] = mParameters[i] != null ? mParameters[i].value : null;
			}
		}
		mMethod.Invoke(mTarget, lArgs);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return !isValid;
		}
		Callback lCall = obj as Callback;
		if (lCall != null)
		{
			return lCall.Equals(mCachedCallback) || (mTarget != null && mTarget == (lCall.Target as MonoBehaviour) && mMethodName == lCall.Method.Name);
		}
		EventDelegate lOther = obj as EventDelegate;
		if (lOther == null)
		{
			return false;
		}
		if (mCachedCallback != null && mCachedCallback.Equals(lOther.mCachedCallback))
		{
			return true;
		}
		return mTarget != null && mTarget == lOther.mTarget && mMethodName == lOther.mMethodName;
	}

	/// <summary>
	/// Hashes by method name here; NGUI gives every EventDelegate the same fixed hash.
	/// </summary>
	public override int GetHashCode()
	{
		return mMethodName != null ? mMethodName.GetHashCode() : 0;
	}

	public override string ToString()
	{
		return mTarget != null ? mTarget.GetType() + "/" + mMethodName : mMethodName;
	}

	/// <summary>Runs every delegate in order; a failing one is logged and the rest still run. One-shot delegates are removed.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count;)
		{
			EventDelegate lDelegate = list[i];
			if (lDelegate != null)
			{
				try
				{
					lDelegate.Execute();
				}
				catch (Exception lException)
				{
					Exception lInner = lException is TargetInvocationException && lException.InnerException != null ? lException.InnerException : lException;
					Debug.LogError(lInner.ToString());
				}
				if (i >= list.Count)
				{
					break;
				}
				if (list[i] != lDelegate)
				{
					continue;
				}
				if (lDelegate.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			i++;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null && list[i].isValid)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		EventDelegate lDelegate = new EventDelegate(callback);
		list.Clear();
		list.Add(lDelegate);
		return lDelegate;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null)
		{
			list.Clear();
			list.Add(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, new EventDelegate(callback));
	}

	/// <summary>Adds the delegate unless an equal one is already in the list, and returns the one in the list.</summary>
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null)
		{
			return null;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				return list[i];
			}
		}
		list.Add(ev);
		return ev;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return Remove(list, new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null && list[i].Equals(ev))
				{
					list.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}
}
