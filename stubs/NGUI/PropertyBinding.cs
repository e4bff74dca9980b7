// Stand-in for NGUI's PropertyBinding: copies a value from one PropertyReference to another every frame or when it changes.
using UnityEngine;

public class PropertyBinding : MonoBehaviour
{
	public enum UpdateCondition
	{
		OnStart,
		OnUpdate,
		OnLateUpdate,
	}

	public enum Direction
	{
		SourceUpdatesTarget,
		TargetUpdatesSource,
		BiDirectional,
	}

	public PropertyReference source;
	public PropertyReference target;
	public Direction direction = Direction.SourceUpdatesTarget;
	public UpdateCondition update = UpdateCondition.OnUpdate;

	private object mLastValue = null;

	private void Start()
	{
		UpdateTarget();
		if (update == UpdateCondition.OnStart)
		{
			enabled = false;
		}
	}

	private void Update()
	{
		if (update == UpdateCondition.OnUpdate)
		{
			UpdateTarget();
		}
	}

	private void LateUpdate()
	{
		if (update == UpdateCondition.OnLateUpdate)
		{
			UpdateTarget();
		}
	}

	/// <summary>Copies in the set direction; both ways, whichever side changed since the last copy wins (the source first).</summary>
	public void UpdateTarget()
	{
		if (source == null || target == null || !source.isValid || !target.isValid)
		{
			return;
		}
		if (direction == Direction.SourceUpdatesTarget)
		{
			target.Set(source.Get());
		}
		else if (direction == Direction.TargetUpdatesSource)
		{
			source.Set(target.Get());
		}
		else
		{
			object lCurrent = source.Get();
			if (!Equals(mLastValue, lCurrent))
			{
				mLastValue = lCurrent;
				target.Set(lCurrent);
				return;
			}
			lCurrent = target.Get();
			if (!Equals(mLastValue, lCurrent))
			{
				mLastValue = lCurrent;
				source.Set(lCurrent);
			}
		}
	}
}
