/*
 * Every frame, the positions of CollidersList entries are copied into LineRender's points to draw
 * the rope. The Segment fields and connected bodies hold rope settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class RopeObject : MonoBehaviour
{
	public int SegmentCount = 10;
	public float SegmentDamper;
	public float SegmentWidth = 0.8f;
	public float SegmentLength = 3;
	public float SegmentMass = 0.001f;
	public float SegmentDrag = 0.25f;
	public float SegmentAngularDrag = 0.1f;
	public bool SegmentUseSpring = true;
	public float SegmentSpring = 1;
	public LineRenderer LineRender;
	
	public Rigidbody StartConnectedBody;
	public Rigidbody EndConnectedBody;
	public List<GameObject> CollidersList;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateLineRender();
	}
	
	public void UpdateLineRender()
	{
		if (LineRender != null)
		{
			// SegmentCount segments have SegmentCount + 1 endpoints, hence the inclusive loop.
			// CollidersList and the LineRenderer both need at least that many entries.
			for (int i = 0; i <= SegmentCount; i++)
			{
				LineRender.SetPosition(i, CollidersList[i].transform.position);
			}
		}
	}
}
