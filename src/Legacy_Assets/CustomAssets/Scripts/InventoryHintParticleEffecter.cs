/*
 * Plays a hint around an inventory item. CreateEffect keeps one effect object per hint index in a
 * static dictionary. Play places that effect's four sparkle children around the item and turns the
 * effect a full circle with an iTween value tween over two seconds, and the tween's completion
 * stops them. Every effect and one shared, inactive particle template sit under a single root
 * object that persists across scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Hint effect on an inventory item: four sparkles circle the item once.
public class InventoryHintParticleEffecter : HintParticalEffecter {
	/// <summary>
	/// Inactive template that every sparkle is cloned from; the first Awake makes it.
	/// </summary>
	protected static GameObject hintParticles = null;
	/// <summary>
	/// Effects by hint index; an entry whose effect was destroyed compares to null, and
	/// CreateEffect replaces it.
	/// </summary>
	protected static Dictionary<int, InventoryHintParticleEffecter> effects = new Dictionary<int, InventoryHintParticleEffecter>();
	protected static GameObject mainObject = null;

	public override void Awake() {
		if (mainObject == null) {
			mainObject = new GameObject();
			mainObject.name = "InventoryHintParticleEffecterMain";
			mainObject.transform.position = Vector3.zero;
		}
		if (hintParticles == null) {
			hintParticles = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Particles/Inventory/InventoryObjectHint"));
			hintParticles.name = "InventoryHintParticlesTemplate";
			hintParticles.transform.parent = mainObject.transform;
			hintParticles.SetActive(false);
		}
		internalHintPartical1 = CreatePartical();
		internalHintPartical2 = CreatePartical();
		internalHintPartical3 = CreatePartical();
		internalHintPartical4 = CreatePartical();

		// Keeps the root, and with it the template and every effect parented below, across level
		// loads.
		DontDestroyOnLoad(mainObject);
		gameObject.transform.parent = mainObject.transform;
	}

	private GameObject CreatePartical() {
		GameObject partical = (GameObject)GameObject.Instantiate(hintParticles);
		partical.SetActive(true);
		partical.transform.parent = gameObject.transform;
		ParticleSystem system = partical.GetComponent<ParticleSystem>();
		if (system != null) {
			// A clone starts stopped, so nothing shows until PlacePartical plays it.
			system.Stop();
		}
		return partical;
	}

	public static InventoryHintParticleEffecter CreateEffect(int current) {
		// A live effect for this index is reused whether or not it is playing.
		if (effects.ContainsKey(current) && effects[current] != null) {
			return effects[current];
		}
		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/InventoryHint/InventoryHint"));
		InventoryHintParticleEffecter effecter = effect.GetComponent<InventoryHintParticleEffecter>();
		if (effecter == null) {
			effecter = effect.AddComponent<InventoryHintParticleEffecter>();
		}
		effecter.name = "InventoryHintParticleEffecter_" + current;
		effects[current] = effecter;
		return effecter;
	}
	public static InventoryHintParticleEffecter CreateEffect(int current, GameObject dst, Vector3 position, Vector2 size) {
		InventoryHintParticleEffecter effecter = CreateEffect(current);
		effecter.Play(dst, position, size, current);
		return effecter;
	}

	public override void Play(GameObject dst, Vector3 position, Vector2 size, int current) {
		// A call while this effect plays is ignored, and the running hint keeps its target and
		// index.
		if (!hintParticlesPlaying) {
			DestinationObject = dst;
			Current = current;
			// Radius is half the size's diagonal, clamped to 15..30: 20x10 gives 11.18, raised to
			// 15; 60x40 gives 36.06, lowered to 30.
			radius = Mathf.Sqrt(size.x * size.x + size.y * size.y) / 2.0f;
			if (radius < 15.0f) {
				radius = 15.0f;
			}
			if (radius > 30.0f) {
				radius = 30.0f;
			}
			float time = 2.0f;
			gameObject.transform.position = position;
			// Rotation is reset first so the world offsets below match the children's local
			// offsets for the turn.
			gameObject.transform.rotation = Quaternion.identity;
			// right, left, top right, bottom left
			PlacePartical(internalHintPartical1, new Vector3(radius, 0.0f, 0.0f), time);
			PlacePartical(internalHintPartical2, new Vector3(-radius, 0.0f, 0.0f), time);
			PlacePartical(internalHintPartical3, new Vector3(radius, radius, 0.0f), time);
			PlacePartical(internalHintPartical4, new Vector3(-radius, -radius, 0.0f), time);

			// The tween feeds 0 to 360 linearly to ChangeInventoryHintPoint, turning this object
			// and its child sparkles once around the item.
			Hashtable param = iTween.Hash("from", 0.0f, "to", 360.0f, "time", time, "onupdate", "ChangeInventoryHintPoint",
				"easetype", iTween.EaseType.linear, "oncomplete", "HintCompleted", "oncompletetarget", gameObject);
			iTween.ValueTo(gameObject, param);
			hintParticlesPlaying = true;
		}
	}
	private void PlacePartical(GameObject partical, Vector3 offset, float time) {
		partical.transform.position = gameObject.transform.position + offset;
		ParticleSystem system = partical.GetComponent<ParticleSystem>();
		if (system != null) {
			// The particle lifetime matches the tween time, so particles emitted at the start last
			// the whole turn.
			system.startLifetime = time;
			system.Simulate(0.0f);
			system.Play();
		}
	}
	void ChangeInventoryHintPoint(float val) {
		gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, val);
	}

	/// <summary>
	/// True if any cached effect is playing, not only this one.
	/// </summary>
	public override bool CanBePlaying() {
		bool ret = false;
		foreach (InventoryHintParticleEffecter effect in effects.Values) {
			if (effect != null && effect.IsPlaying()) {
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
	/// Stops every cached effect and also clears particles already emitted; HintCompleted on its
	/// own only stops their systems.
	/// </summary>
	public static void HintCompletedAll() {
		foreach (InventoryHintParticleEffecter effect in effects.Values) {
			if (effect == null) {
				continue;
			}
			effect.HintCompleted();
			ClearPartical(effect.internalHintPartical1);
			ClearPartical(effect.internalHintPartical2);
			ClearPartical(effect.internalHintPartical3);
			ClearPartical(effect.internalHintPartical4);
		}
	}
	private static void ClearPartical(GameObject partical) {
		ParticleSystem system = partical != null ? partical.GetComponent<ParticleSystem>() : null;
		if (system != null) {
			system.Stop();
			system.Clear();
		}
	}
}
