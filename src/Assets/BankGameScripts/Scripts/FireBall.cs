/*
 * A projectile that spawns an explosion on its first collision and removes itself once it passes z
 * -10.
 */
using UnityEngine;

public class FireBall : MonoBehaviour
{
	/// <summary>
	/// Shared by all fireballs and looked up by name only while still unset.
	/// </summary>
	static GameObject ExplosionTemplate;
	public float Damage;

	void Start()
	{
		if (ExplosionTemplate == null)
			ExplosionTemplate = GameObject.Find("Explosion");
	}
	
	void Update()
	{
		if (transform.position.z < -10f)
			Destroy(gameObject);
	}

	void OnCollisionEnter(Collision collision)
	{
		// Copies the template at the impact point, plays it and removes it after a second; the
		// fireball stops emitting and goes 0.3 seconds later.
		GameObject fxObject = (GameObject)Instantiate(ExplosionTemplate, transform.position, Quaternion.Euler(0f, 180f, 0f));
		fxObject.GetComponent<ParticleSystem>().Play();
		Destroy(fxObject, 1f);

		GetComponent<ParticleSystem>().Stop();
		Destroy(gameObject, 0.3f);
	}
}
