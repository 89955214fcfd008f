/*
 * Relays Unity trigger and collision messages on this object as C# events that carry this object
 * plus the other collider or collision, so other scripts can react without their own component
 * here. Each event fires only when it has subscribers.
 */
using UnityEngine;

public class TriggerController : MonoBehaviour
{
	public delegate void TriggerEvent(GameObject sender, Collider otherCollider);
	public delegate void CollisionEvent(GameObject sender, Collision collision);
	
	public event TriggerEvent OnTriggerEnterEvent;
	public event TriggerEvent OnTriggerExitEvent;
	public event CollisionEvent OnCollisionEnterEvent;
	public event CollisionEvent OnCollisionExitEvent;
	
	private void OnTriggerEnter(Collider otherCollider)
	{
		if (OnTriggerEnterEvent != null)
			OnTriggerEnterEvent(gameObject, otherCollider);
	}
	
	private void OnTriggerExit(Collider otherCollider)
	{
		if (OnTriggerExitEvent != null)
			OnTriggerExitEvent(gameObject, otherCollider);
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if (OnCollisionEnterEvent != null)
			OnCollisionEnterEvent(gameObject, collision);
	}
	
	private void OnCollisionExit(Collision collision)
	{
		if (OnCollisionExitEvent != null)
			OnCollisionExitEvent(gameObject, collision);
	}
}
