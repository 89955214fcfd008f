/*
 * Shows a location hint as four particle emitters circling a point. Each integer key gets one
 * pooled effect object: CreateEffect builds it from a prefab the first time and reuses it on later
 * calls. Awake clones four emitters from one shared template under that object and hangs the
 * object beneath one persistent root. Play places the emitters at a clamped radius around the
 * target position, restarts them and runs a linear tween whose updates turn the whole object,
 * ending in HintCompleted. HintCompletedAll stops and clears every pooled effect, and
 * HintDestroyedAll drops the root and the pool together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocationHintParticleEffecter : HintParticalEffecter {
	/// <summary>
	/// Template loaded once and shared by every instance; Awake clones the emitters from it instead
	/// of loading the resource again.
	/// </summary>
	protected static GameObject hintParticles = null;
	/// <summary>
	/// Pool keyed by the caller's integer; a repeated key returns the existing entry, so there is
	/// at most one effect per key.
	/// </summary>
	protected static Dictionary<int, LocationHintParticleEffecter> effects = new Dictionary<int, LocationHintParticleEffecter>();
	/// <summary>
	/// Root kept across scene loads; effects are parented here between plays, so they live and die
	/// with it.
	/// </summary>
	protected static GameObject mainObject = null;

	public override void Awake() {
		if (mainObject == null) {
			mainObject = new GameObject();
			mainObject.name = "LocationHintParticleEffecterMain";
			mainObject.transform.position = Vector3.zero;
		}
		if (hintParticles == null) {
			hintParticles = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Particles/Inventory/InventoryObjectHint"));
			hintParticles.name = "HintParticlesTemplate";
		}
		// Each emitter is a child of this object, so rotating this object in
		// ChangeLocationHintPoint swings all four around its centre.
		internalHintPartical1 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical1.transform.parent = gameObject.transform;
		internalHintPartical2 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical2.transform.parent = gameObject.transform;
		internalHintPartical3 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical3.transform.parent = gameObject.transform;
		internalHintPartical4 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical4.transform.parent = gameObject.transform;

		DontDestroyOnLoad(mainObject);
		gameObject.transform.parent = mainObject.transform;
	}

	/// <summary>
	/// Only an unseen key loads and instantiates the prefab; its Awake runs during Instantiate and
	/// builds the emitters before the effect is registered.
	/// </summary>
	public static LocationHintParticleEffecter CreateEffect(int current) {
		if (effects.ContainsKey(current)) {
			return effects[current];
		}
		LocationHintParticleEffecter effecter = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/LocationHint/LocationHint"))).GetComponent<LocationHintParticleEffecter>();
		effecter.name = "LocationHintParticleEffecter_" + current;
		effects.Add(current, effecter);
		return effecter;
	}
	/// <summary>
	/// Play ignores the call while this key's effect is still playing.
	/// </summary>
	public static LocationHintParticleEffecter CreateEffect(int current, GameObject dst, Vector3 position, Vector2 size) {
		LocationHintParticleEffecter effecter = CreateEffect(current);
		effecter.Play(dst, position, size, current);
		return effecter;
	}
	/// <summary>
	/// Key 0 with a 50x50 size, which Play clamps to a radius of 30, offset to z -1.
	/// </summary>
	public static void AttachInventoryEffect(GameObject dst) {
		CreateEffect(0, dst, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(50.0f, 50.0f));
	}

	public override void Play(GameObject dst, Vector3 position, Vector2 size, int current) {
		if (!hintParticlesPlaying) {
			DestinationObject = dst;
			Current = current;
			// Half the diagonal, clamped to 15..30. Example: 50x50 gives sqrt(5000)/2 ≈ 35.4,
			// clamped to 30; 20x10 gives ≈ 11.2, raised to 15.
			float radius = Mathf.Sqrt(size.x * size.x + size.y * size.y) / 2.0f;
			if (radius < 15.0f) {
				radius = 15.0f;
			}
			if (radius > 30.0f) {
				radius = 30.0f;
			}
			gameObject.transform.parent = dst.transform;
			gameObject.transform.position = position;
			float time = 2.0f;
			// 0 degrees (right)
			Vector3 tmp = gameObject.transform.position + new Vector3(radius, 0.0f, 0.0f);
			Quaternion limitRot = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
			gameObject.transform.rotation = limitRot;
			internalHintPartical1.transform.position = tmp;
			ParticleSystem internalHintParticalSys1 = internalHintPartical1.GetComponent<ParticleSystem>();
			internalHintParticalSys1.startLifetime = time;
			// 180 degrees (left)
			tmp = gameObject.transform.position - new Vector3(radius, 0.0f, 0.0f);
			internalHintPartical2.transform.position = tmp;
			ParticleSystem internalHintParticalSys2 = internalHintPartical2.GetComponent<ParticleSystem>();
			internalHintParticalSys2.startLifetime = time;
			// 45 degrees (top right)
			tmp = gameObject.transform.position + new Vector3(radius, radius, 0.0f);
			internalHintPartical3.transform.position = tmp;
			ParticleSystem internalHintParticalSys3 = internalHintPartical3.GetComponent<ParticleSystem>();
			internalHintParticalSys3.startLifetime = time;
			// 225 degrees (bottom left)
			tmp = gameObject.transform.position - new Vector3(radius, radius, 0.0f);
			internalHintPartical4.transform.position = tmp;
			ParticleSystem internalHintParticalSys4 = internalHintPartical4.GetComponent<ParticleSystem>();
			internalHintParticalSys4.startLifetime = time;

			// Tweens 0 to 225 over the two-second particle lifetime, feeding
			// ChangeLocationHintPoint each update so the ring turns 225 degrees about z, then
			// calls HintCompleted on this object.
			Hashtable param = iTween.Hash("from", 0, "to", 225, "time", time, "onupdate", "ChangeLocationHintPoint", 
				"easetype", iTween.EaseType.linear, "oncomplete", "HintCompleted", "oncompletetarget", gameObject);
			iTween.ValueTo(gameObject, param);

			// Assigning a parent keeps the world position, so the effect stays where it was placed
			// but is owned by the persistent root rather than dst.
			gameObject.transform.parent = mainObject.transform;

			// Simulate(0) restarts each system from time zero before Play, so a reused emitter
			// does not continue its previous run.
			internalHintParticalSys1.Simulate(0.0f);
			internalHintParticalSys1.Play();
			internalHintParticalSys2.Simulate(0.0f);
			internalHintParticalSys2.Play();
			internalHintParticalSys3.Simulate(0.0f);
			internalHintParticalSys3.Play();
			internalHintParticalSys4.Simulate(0.0f);
			internalHintParticalSys4.Play();
			hintParticlesPlaying = true;
		}
	}
	void ChangeLocationHintPoint(float val) {
		gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, val);
	}

	/// <summary>
	/// Answers for the whole pool, not just this instance: true as soon as any pooled effect
	/// reports IsPlaying.
	/// </summary>
	public override bool CanBePlaying() {
		bool ret = false;
		foreach (LocationHintParticleEffecter effect in effects.Values) {
			if (effect.IsPlaying()) {
				ret = true;
				break;
			}
		}
		return ret;
	}

	public override void HintCompleted() {
		base.HintCompleted();

		destinationObject = null;
		current = -1;
	}

	/// <summary>
	/// Completes every pooled effect, then stops and clears all four emitters of each, removing
	/// particles already emitted.
	/// </summary>
	public static void HintCompletedAll() {
		if (effects.Count > 0) {
			foreach (LocationHintParticleEffecter effect in effects.Values) {
				effect.HintCompleted();
				ParticleSystem internalHintParticalSys1 = effect.internalHintPartical1.GetComponent<ParticleSystem>();
				internalHintParticalSys1.Stop();
				internalHintParticalSys1.Clear();
				ParticleSystem internalHintParticalSys2 = effect.internalHintPartical2.GetComponent<ParticleSystem>();
				internalHintParticalSys2.Stop();
				internalHintParticalSys2.Clear();
				ParticleSystem internalHintParticalSys3 = effect.internalHintPartical3.GetComponent<ParticleSystem>();
				internalHintParticalSys3.Stop();
				internalHintParticalSys3.Clear();
				ParticleSystem internalHintParticalSys4 = effect.internalHintPartical4.GetComponent<ParticleSystem>();
				internalHintParticalSys4.Stop();
				internalHintParticalSys4.Clear();
			}
		}
	}
	/// <summary>
	/// Destroying the root also destroys every pooled effect under it; the emptied pool makes the
	/// next CreateEffect instantiate a new one.
	/// </summary>
	public static void HintDestroyedAll() {
		Destroy(mainObject);
		effects.Clear();
	}
}
