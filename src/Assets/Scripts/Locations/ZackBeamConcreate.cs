/*
 * A pooled falling beam. Begin turns its collider on, makes it fully visible and frees its
 * rigidbody so it falls. When it hits EndGameObject (the "DownWall" object unless one is set), it
 * plays a sound and fades out, and EndComplete returns it to the creator's origin, freezes it and
 * queues it back in the creator.
 */
using UnityEngine;

public class ZackBeamConcreate : MonoBehaviour
{
	public GameObject EndGameObject = null;
	public ZackBeamCreator BeamCreator = null;
	
	protected bool IsBegin = false;
	protected bool IsEnd = false;
	protected Rigidbody myRigidBody = null;
	protected MeshFader myMeshFader = null;
	
	public Material Down;
	public Material Alpha;
	
	
	void Awake()
	{
		if (EndGameObject == null)
		{
			EndGameObject = GameObject.Find("DownWall");
		}
		
		myRigidBody = GetComponent<Rigidbody>();
		myMeshFader = GetComponent<MeshFader>();
		
		renderer.material = Down;
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		// IsEnd blocks repeated collisions while the fade-out is still running.
		if (!IsEnd && collision.gameObject == EndGameObject)
		{
			End();
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "FallenGirder");
		}
	}
	
	public void Begin()
	{
		rigidbody.collider.enabled = true;
		IsBegin = true;
		IsEnd = false;
		
		myMeshFader.alpha = 1f;
		
		renderer.material = Down;
		
		myRigidBody.constraints = RigidbodyConstraints.None;
	}
	
	public void End()
	{
		IsBegin = false;
		IsEnd = true;
		
		
		renderer.material = Alpha;
		
		iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", 0.35f, "easetype", iTween.EaseType.linear, "oncomplete", "EndComplete"));
	}
	
	void ChangeColor(float val)
	{
		GetComponent<MeshFader>().alpha = val;
	}
	
	void EndComplete()
	{
		// Zero local position is the creator's origin, because ZackBeamCreator parents every clone
		// under itself. EndComplete is reached by name through the iTween oncomplete callback.
		transform.localPosition = Vector3.zero;
		myRigidBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		
		myRigidBody.collider.enabled = false;
		
		myMeshFader.alpha = 1f;
		
		BeamCreator.AddBeam(this);
	}
}
