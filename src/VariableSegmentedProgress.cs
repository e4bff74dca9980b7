using UnityEngine;

public class VariableSegmentedProgress : MonoBehaviour
{
	//Calculated values
	int m_SegmentCount;

	//Properties
	int m_Value;
	public int Value
	{
		get
		{
			return m_Value;
		}
		set
		{
			// Clamped to 0..SegmentCount; assigning the current value skips the refresh.
			value = Mathf.Clamp(value, 0, m_SegmentCount);

			//If the value changed, finalize it and update the display
			if( m_Value != value )
			{
				m_Value = value;
				RefreshDisplay();
			}
		}
	}

	public int SegmentCount
	{
		get
		{
			return m_SegmentCount;
		}
		set
		{
			// At least one segment, since RefreshDisplay divides the height by this count.
			value = Mathf.Max(1, value);

			//If the value changed, finalize it and update the display
			if( m_SegmentCount != value )
			{
				m_SegmentCount = value;
				RefreshDisplay();
			}
		}
	}

	//Segment Management
	[SerializeField]
	[Header("-= Segments =-")]
	GameObject m_SegmentTemplate;
	[SerializeField]
	Transform m_SegmentGroup;
	[SerializeField]
	int m_SegmentPadding;
	[SerializeField]
	float m_ScaleY;

	[Header("-= Other =-")]
	[SerializeField]
	UIWidget m_Widget;

	// Used to get the new location of a segment added to the back end of the progress
	public Vector3 GetNextSegmentWorldLocation()
	{
		Transform segment;
		for(int i = 0; i < m_SegmentCount; i++)
		{
			//Grab my kids
			segment = m_SegmentGroup.FindChild("Segment_" + i);
			if( segment.FindChild("Segment Inner").gameObject.activeSelf == false )
			{
				return segment.position;
			}
		}

		return Vector3.zero;
	}

	public void FadeNextSegment()
	{
		if( m_SegmentGroup == null )
		{
			return;
		}

		// The index equal to Value is the first unlit segment; at full Value no such child exists
		// and nothing flashes.
		Transform segment = m_SegmentGroup.FindChild("Segment_" + m_Value);
		if( segment != null )
		{
			segment = segment.FindChild( "Segment Change" );
			if( segment != null )
			{
				segment.gameObject.SetActive(true);
			}
		}
	}

	public void RefreshDisplay()
	{
		// With height 100 and 4 segments, offset is -50 and the step is 25, so centres fall at
		// -37.5, -12.5, 12.5 and 37.5, filling from the bottom edge.
		Vector3 offset = Vector3.up * (int)m_Widget.height * -0.5f;
		Vector3 segmentOffset = Vector3.up * (int)(m_Widget.height / m_SegmentCount);

		//If the current group doesn't match the count,
		if( m_SegmentGroup != null && m_SegmentCount != m_SegmentGroup.childCount )
		{
			//Update the children
			MoonBug.Log( string.Format("Segment count does not match current state Count({0}) Children({1}) Updating..", SegmentCount, m_SegmentGroup.childCount), Application.isEditor );
			Generic.DestroyChildren( m_SegmentGroup );
			// The template is enabled while it is cloned so the copies come out active, then
			// hidden again.
			m_SegmentTemplate.SetActive(true);


			float inverseScale = 1.0f / m_ScaleY;

			//Run through the count and create the children
			GameObject segment;
			for(int i = 0; i < m_SegmentCount; i++)
			{
				//Create the segment - use instantiate because adding it gets everything generated
				segment = (GameObject)GameObject.Instantiate( m_SegmentTemplate );
				segment.name = "Segment_" + i;

				//Attach it with offset
				Generic.ObjectAttach( segment.transform, m_SegmentGroup );
				segment.transform.localPosition = offset + segmentOffset * (i + 0.5f);

				//Guarantee segment size
				UIWidget segmentWidget = segment.GetComponent<UIWidget>();
				// Padding 4 and scale 0.5 give floor((25 - 2) * 2) = 46; dividing by the scale
				// cancels the segment's Y scale.
				segmentWidget.height = Mathf.FloorToInt( ((segmentOffset.y - (m_SegmentPadding * 0.5f)) * inverseScale) );
			}

			m_SegmentTemplate.SetActive(false);
		}

		//If we have a group, adjust it to match
		if( m_SegmentGroup != null )
		{
			ResetPanel resetPanel = GetComponent<ResetPanel>();
			if( resetPanel != null )
			{
				resetPanel.DoReset();
			}

			//Update the state of the segments
			Transform segment = null;
			Transform innerSegment = null;
			for(int i = 0; i < m_SegmentCount; i++)
			{
				//Grab my kids
				segment = m_SegmentGroup.FindChild("Segment_" + i);
				innerSegment = segment.FindChild("Segment Inner");

				//If we're not active and are valid, do it
				if( innerSegment.gameObject.activeSelf == false && i < m_Value )
				{
					innerSegment.gameObject.SetActive(true);
				}
				//If we are active and shouldn't be, do that
				else if( innerSegment.gameObject.activeSelf == true && i >= m_Value )
				{
					innerSegment.gameObject.SetActive(false);
				}

				//Always disable the flash
				innerSegment = segment.FindChild("Segment Change");
				if( innerSegment != null )
				{
					innerSegment.gameObject.SetActive(false);
				}
			}
		}
	}
}
