using UnityEngine;
using ValidationUtility;

/// <summary>
/// Base for replacment script for track trigger volumes.
/// Gives some useful script validation
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TrackTriggerBase : MonoBehaviour, IValidatable
{
	/// <summary>
	/// Fails validation unless the object is on layer 14, the layer the message calls Triggers.
	/// </summary>
	public virtual void RunValidation()
	{
		if (gameObject.layer != 14)
		{
			throw new ValidationException("Expected layer to be Triggers for ThemeSelectTrigger:" + name, gameObject );

		}
	}
}
