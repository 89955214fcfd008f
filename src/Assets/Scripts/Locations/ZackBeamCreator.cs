/*
 * A beam pool. Start builds PoolOfBeams clones of the template, parents them at this object's
 * origin with colliders off, and queues them. StartExtractOne releases one beam, StartExtractMulti
 * repeats that every TimeOfInterval seconds until StopExtractMulti, and beams queue themselves
 * back through AddBeam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZackBeamCreator : MonoBehaviour
{
	public ZackBeamConcreate TemplateBeam;
	public int PoolOfBeams = 5;
	public int TimeOfInterval = 1;
	
	private Queue<ZackBeamConcreate> Beams = new Queue<ZackBeamConcreate>();
	
	void Start () 
	{
		TemplateBeam.collider.enabled = false;
		for (int i = 0; i < PoolOfBeams; ++i)
		{
			ZackBeamConcreate ClonedObject = Instantiate(TemplateBeam) as ZackBeamConcreate;
			ClonedObject.BeamCreator = this;
			ClonedObject.transform.parent = transform;
			ClonedObject.transform.localPosition = Vector3.zero;
			ClonedObject.collider.enabled = false;
			ClonedObject.name += "_" + i;
			
			AddBeam(ClonedObject);
		}
	}
	
	public void AddBeam(ZackBeamConcreate BeamCreator)
	{
		Beams.Enqueue(BeamCreator);
	}
	
	public void StartExtractOne()
	{
		// With an empty queue the call does nothing; the next repeat tries again once a beam has
		// returned.
		if (Beams.Count > 0)
		{
			ZackBeamConcreate beam = Beams.Dequeue();
			Beams.TrimExcess();
			beam.Begin();
		}
	}
	
	public void StartExtractMulti()
	{
		StartExtractOne();
		Invoke("StartExtractMulti", TimeOfInterval);
	}
	
	public void StopExtractMulti()
	{
		CancelInvoke("StartExtractMulti");
	}
}
