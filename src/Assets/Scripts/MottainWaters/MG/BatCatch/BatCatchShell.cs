/*
 * Drives one net shell. Shot tweens it along the aim ray, FlyOut turns it into a falling, spinning
 * physics body, and OnCollisionEnter catches a bat by parenting the bat under the shell. Three
 * seconds after Shot, CheckToDesstroy fades out and destroys a miss. A catch is queued in the
 * handler's shellsToDestroy instead, and the oldest entry is evicted so no more than three caught
 * shells stay in the scene.
 */
using UnityEngine;

public class BatCatchShell : MonoBehaviour 
{
	public BatCatchHandler parentHandler;
	
	private const float speed = 85f;
	private const int MaxShellsOnScene = 3;
	
	private GameObject catchedBat;
	
	private tk2dSprite netSprite;
	
	private Vector3 direct;
	
	private bool isCatch;
	
	
	// Use this for initialization
	void Start () 
	{
		netSprite = transform.FindChild("Shell Locator").FindChild("Sprite").FindChild("NetSprite").GetComponent<tk2dSprite>();
	
	}
	
	public void Shot(GameObject crossbow, Ray shotRay)
	{
		isCatch = false;
		direct = shotRay.direction;
		
		var shellStart = crossbow.transform.FindChild("ShellStartPoint").transform.position;
		// GetPoint takes a distance along the ray, so ShellEndPoint's world z is used as that
		// distance.
		var shellEnd = shotRay.GetPoint(crossbow.transform.FindChild("ShellEndPoint").transform.position.z);

		rigidbody.isKinematic = true;
		transform.position = shellStart;
		transform.rotation = crossbow.transform.rotation;
		
		animation["Start"].speed = 5f;
		animation.Play("Start");	
		animation.PlayQueued("Fly");
		iTween.MoveTo(gameObject, iTween.Hash("position", shellEnd, "speed", speed, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "FlyOut"));
		
		Invoke("CheckToDesstroy", 3f);
	}
	
	private void FlyOut()
	{
		transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		rigidbody.isKinematic = false;
		// Carries on along the aim direction at the same speed, spinning 1080°/s about z and
		// pulled down by the constant force.
		rigidbody.velocity = direct * speed;
		rigidbody.angularVelocity = new Vector3(0, 0, 1080);
		
		constantForce.force = new Vector3(0,-1, 0);
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		// Matches any object whose name starts with "Bat", which includes clones of BatTemplate.
		if (collision.gameObject.name.IndexOf("Bat") == 0)
		{
			var bat = collision.gameObject;
			
			catchedBat = bat;
			isCatch = true;
			
			parentHandler.OnBatCatched();
			netSprite.collider.enabled = false;
			
			animation.CrossFade("End", 0.2f);
			Invoke("SetCatchSprite2", 0.25f);
			
			bat.animation["ModoAnim"].speed = 0.5f;
			bat.collider.enabled = false;
			// Parented so the bat moves with the net. Stopping its iTween ends the flight path, so
			// OnBatFlyOut never fires for it.
			bat.transform.parent = transform;
			bat.transform.localRotation = Quaternion.Euler(66, -180, UnityEngine.Random.Range(-45f, 45));
			bat.transform.localPosition = Vector3.forward * 0.5f;
			iTween.Stop(bat);
			
			rigidbody.isKinematic = true;
			
			var newPos = transform.position + direct * 10f;
			newPos.y = -5f;
			iTween.MoveTo(gameObject, iTween.Hash("position", newPos, "speed", speed * 0.25f, "easetype", iTween.EaseType.easeInQuad));
		}
	}
	
	private void CheckToDesstroy()
	{
		if (isCatch)
		{
			// With three already queued, the oldest is destroyed before this one joins.
			if (parentHandler.shellsToDestroy.Count >= MaxShellsOnScene)
			{
				parentHandler.shellsToDestroy.Dequeue().DestroyFinish();
			}
			
			parentHandler.shellsToDestroy.Enqueue(this);
		}
		else
		{
			iTween.ColorTo(netSprite.gameObject, iTween.Hash("a", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, 
																"oncompletetarget", gameObject, "oncomplete", "DestroyFinish")); 	
		}
	}
	
	public void DestroyFinish()
	{	
		if (isCatch)
		{
			// A caught bat is a child of this shell and is destroyed along with it.
			Destroy(catchedBat);
		}
		
		Destroy(gameObject);
	}
	
	private void SetCatchSprite2()
	{
		netSprite.spriteId = netSprite.GetSpriteIdByName("CatchingNet2");
		catchedBat.animation["ModoAnim"].speed = 0.3f;
		
		Invoke("SetCatchSprite3", 0.25f);
		
	}
	
	private void SetCatchSprite3()
	{
		netSprite.spriteId = netSprite.GetSpriteIdByName("CatchingNet3");	
		catchedBat.animation.Stop();
	}

}
