/*
 * Shows a transfer hint as two particle emitters on opposite sides of a point that swap places in
 * a half turn. CreateEffect builds one pooled effect per integer key and reuses it. Awake clones
 * two emitters from a shared template and records their base emission rates. Play positions the
 * emitters, scales their emission by the radius, rotates the object 180 degrees over two seconds
 * and ends in HintCompleted. Once an effect has played, any camera zoom or camera move stops and
 * clears every pooled effect through HintCompletedAll.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationTransferHintParticalEffecter : HintParticalEffecter {
	protected static GameObject hintParticles = null;
	protected static Dictionary<int, LocationTransferHintParticalEffecter> effects = new Dictionary<int, LocationTransferHintParticalEffecter>();
	protected static GameObject mainObject = null;
	/// <summary>
	/// Rates read from the freshly cloned emitters; Play scales from these rather than from the
	/// current rate, so repeated plays do not compound the scaling.
	/// </summary>
	private float baseEmissionRate1;
	private float baseEmissionRate2;

	public override void Awake() {
		if (mainObject == null) {
			mainObject = new GameObject();
			mainObject.name = "LocationTransferHintParticalEffecterMain";
			mainObject.transform.position = Vector3.zero;
		}
		if (hintParticles == null) {
			hintParticles = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Particles/Inventory/InventoryObjectHint1"));
			hintParticles.name = "HintParticlesTemplate";
		}
		internalHintPartical1 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical1.transform.parent = gameObject.transform;
		internalHintPartical2 = (GameObject)GameObject.Instantiate(hintParticles);
		internalHintPartical2.transform.parent = gameObject.transform;
		baseEmissionRate1 = internalHintPartical1.GetComponent<ParticleSystem>().emissionRate;
		baseEmissionRate2 = internalHintPartical2.GetComponent<ParticleSystem>().emissionRate;

		DontDestroyOnLoad(mainObject);
		gameObject.transform.parent = mainObject.transform;
	}
	
	/// <summary>
	/// Returns the pooled effect for a known key; otherwise instantiates the transfer prefab and
	/// registers it under that key.
	/// </summary>
	public static LocationTransferHintParticalEffecter CreateEffect(int current) {
		if (effects.ContainsKey(current)) {
			return effects[current];
		}
		LocationTransferHintParticalEffecter effecter = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Effects/PassTypeHint/PassTypeHint"))).GetComponent<LocationTransferHintParticalEffecter>();
		effecter.name = "LocationTransferHintParticalEffecter_" + current;
		effects.Add(current, effecter);
		return effecter;
	}
	public static LocationTransferHintParticalEffecter CreateEffect(int current, GameObject dst, Vector3 position, Vector2 size) {
		LocationTransferHintParticalEffecter effecter = CreateEffect(current);
		effecter.Play(dst, position, size, current);
		return effecter;
	}
	public static void AttachInventoryEffect(GameObject dst) {
		CreateEffect(0, dst, new Vector3(0.0f, 0.0f, -1.0f), new Vector2(50.0f, 50.0f));
	}

	public override void Play(GameObject dst, Vector3 position, Vector2 size, int current) {
		if (!hintParticlesPlaying) {
			// Removing before adding keeps a single subscription of HintCompletedAll per event,
			// however many times Play runs.
			if (CameraZoomer.instance != null) {
				CameraZoomer.instance.OnZoom -= HintCompletedAll;
				CameraZoomer.instance.OnZoom += HintCompletedAll;
				CameraZoomer.instance.OnStartMove-=HintCompletedAll;
				CameraZoomer.instance.OnStartMove += HintCompletedAll;
			}
			ParticleSystem firstHint = internalHintPartical1.GetComponent<ParticleSystem>();
			ParticleSystem secondHint = internalHintPartical2.GetComponent<ParticleSystem>();
			// Radius is a quarter of the diagonal, at least 10; factor is 25/radius capped at 1,
			// so larger targets emit more sparsely. Example: 50x50 gives radius ≈ 17.7 and factor
			// ≈ 1.41, capped to 1; 200x0 gives radius 50 and factor 0.5, halving emission.
			radius = Mathf.Sqrt(size.x * size.x + size.y * size.y) * 0.25f;
			if (radius <= 10)
				radius = 10;
			float factor = 25.0f / radius;
			if (factor > 1)
				factor = 1;
			gameObject.transform.parent = dst.transform;
			gameObject.transform.position = position;
			float time = 2.0f;
			// 0 degrees (right)
			Vector3 tmp = gameObject.transform.position + new Vector3(radius, 0.0f, 0.0f);
			internalHintPartical1.transform.position = tmp;
			float val = baseEmissionRate1;
			firstHint.emissionRate = val * factor;
			firstHint.Play();
			firstHint.startLifetime = time;
			// 180 degrees (left)
			tmp = gameObject.transform.position - new Vector3(radius, 0.0f, 0.0f);
			internalHintPartical2.transform.position = tmp;
			float val2 = baseEmissionRate2;
			secondHint.emissionRate = val2 * factor;
			secondHint.Play();
			secondHint.startLifetime = time;

			// Turns 180 degrees about z from the current angle, so the two child emitters trade
			// sides, then calls HintCompleted on this object.
			iTween.RotateTo(gameObject, iTween.Hash("z", gameObject.transform.eulerAngles.z + 180.0f, "time", time, 
					"easetype", iTween.EaseType.linear, "oncomplete", "HintCompleted", "oncompletetarget", gameObject));

			// Reparenting keeps the world position, leaving the effect in place but owned by the
			// persistent root.
			gameObject.transform.parent = mainObject.transform;

			// Simulate(1) advances each system one second, so particles are already spread out
			// when play resumes.
			firstHint.Simulate(1);
			firstHint.Play();
			secondHint.Simulate(1);
			secondHint.Play();
			hintParticlesPlaying = true;
		}
	}
	void ChangeLocationHintPoint(float val) {
		float tmpAngle = Mathf.Sin(val);
		Vector3 tmp = new Vector3(0.2f * tmpAngle * tmpAngle, 0.1f * tmpAngle * tmpAngle, 0.0f);
		internalHintPartical1.transform.position += tmp;
		internalHintPartical2.transform.position += tmp;

	}
	
	/// <summary>
	/// Checks the whole pool: true if any pooled effect is playing.
	/// </summary>
	public override bool CanBePlaying() {
		bool ret = false;
		foreach (LocationTransferHintParticalEffecter effect in effects.Values) {
			if (effect.IsPlaying()) {
				ret = true;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// These overloads match the camera event signatures, ignore their arguments and run the full
	/// reset.
	/// </summary>
	protected static void HintCompletedAll(Vector2 vec) {
		HintCompletedAll();
	}
	protected static void HintCompletedAll(float current, float min, float max) {
		HintCompletedAll();
	}
	public static void HintCompletedAll() {
		if (effects.Count > 0) {
			foreach (LocationTransferHintParticalEffecter effect in effects.Values) {
				effect.HintCompleted();
				ParticleSystem internalHintParticalSys1 = effect.internalHintPartical1.GetComponent<ParticleSystem>();
				ParticleSystem internalHintParticalSys2 = effect.internalHintPartical2.GetComponent<ParticleSystem>();
				internalHintParticalSys1.Stop();
				internalHintParticalSys1.Clear();
				internalHintParticalSys2.Stop();
				internalHintParticalSys2.Clear();
			}
		}
	}
	/// <summary>
	/// Destroys the root, and with it every pooled effect, and empties the pool so later calls
	/// instantiate new effects.
	/// </summary>
	public static void HintDestroyedAll() {
		Destroy(mainObject);
		effects.Clear();
	}
}
