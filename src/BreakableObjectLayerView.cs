/*
 * Builds an editor-style visualisation for breakable track objects, drawing either the original or
 * the broken object of the BreakableObjectModel found on the visualised object. One static setting
 * picks which version every instance shows.
 */
using System;
using UnityEngine;

public class BreakableObjectLayerView : TrackObjectLayerView
{
	public enum VisualisationState
	{
		Original,
		Broken
	}

	/// <summary>
	/// Static, so it is shared by all instances; it defaults to Original, the first enum value.
	/// </summary>
	public static VisualisationState visualiseState;

	public override Type GetExpectedModelType()
	{
		return typeof(BreakableObjectModel);
	}

	public override Type GetExpectedCollisionType()
	{
		return typeof(BreakableObjectCollision);
	}

	protected override string GetTrackObjectTypeName()
	{
		return "Break";
	}

	public override void BuildVisualisation()
	{
		// A missing parent, visualisation object or model makes this a no-op.
		if (!(this.parent == null))
		{
			GameObject gameObjectForVisualisation = this.GetGameObjectForVisualisation();
			if (!(gameObjectForVisualisation == null))
			{
				BreakableObjectModel component = gameObjectForVisualisation.GetComponent<BreakableObjectModel>();
				if (!(component == null))
				{
					// Any state other than Original selects the broken object.
					GameObject go = (visualiseState != VisualisationState.Original) ? component.broken : component.original;
					if (go != null)
					{
						this.visualiser.BuildGameObject(go, component.transform.worldToLocalMatrix);
					}
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
	}

	public override void Update()
	{
		base.Update();
	}
}
