using UnityEngine;

/// <summary>
/// A track piece built at run time: straight along its local z, entered at its input connection
/// and left at its output connection.
/// </summary>
public class DynamicTrack : MonoBehaviour
{
	public Transform[] inputConnections = new Transform[0];
	public Transform[] outputConnections = new Transform[0];

	public float length { get; private set; }

	public void SetLength(float pLength)
	{
		length = pLength;
		if (inputConnections.Length == 0)
		{
			inputConnections = new Transform[] { CreateConnection("Input") };
			outputConnections = new Transform[] { CreateConnection("Output") };
		}
		inputConnections[0].localPosition = Vector3.zero;
		outputConnections[0].localPosition = new Vector3(0.0f, 0.0f, pLength);
	}

	private Transform CreateConnection(string pName)
	{
		Transform lConnection = new GameObject(pName).transform;
		lConnection.parent = transform;
		lConnection.localRotation = Quaternion.identity;
		return lConnection;
	}
}
