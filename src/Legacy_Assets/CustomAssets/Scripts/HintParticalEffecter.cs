/*
 * Holds the state shared by hint effects: four particle objects, a playing flag, a target object
 * and a hint index. A subclass's Play sets them up and starts its tween, and HintCompleted stops
 * the tween and all four particle systems.
 */
using UnityEngine;

// Base of the hint effects: particles that circle a hinted object, then complete.
public abstract class HintParticalEffecter : MonoBehaviour {
	protected GameObject internalHintPartical1 = null;
	protected GameObject internalHintPartical2 = null;
	protected GameObject internalHintPartical3 = null;
	protected GameObject internalHintPartical4 = null;

	/// <summary>
	/// Set by subclasses once Play starts; IsPlaying and the default CanBePlaying read it.
	/// </summary>
	protected bool hintParticlesPlaying = false;
	protected float radius = 0.0f;
	protected GameObject destinationObject = null;
	/// <summary>
	/// -1 means no hint index is set.
	/// </summary>
	protected int current = -1;

	public GameObject DestinationObject {
		get { return destinationObject; }
		set { destinationObject = value; }
	}

	public int Current {
		get { return current; }
		set { current = value; }
	}

	public virtual void Awake() {
	}

	public abstract void Play(GameObject dst, Vector3 position, Vector2 size, int current);

	public virtual bool CanBePlaying() {
		return IsPlaying();
	}

	public bool IsPlaying() {
		return hintParticlesPlaying;
	}

	// Also the oncomplete of the effect's tween.
	public virtual void HintCompleted() {
		hintParticlesPlaying = false;
		// Stops this object's running tween so it no longer drives the effect.
		iTween.Stop(gameObject);
		StopPartical(internalHintPartical1);
		StopPartical(internalHintPartical2);
		StopPartical(internalHintPartical3);
		StopPartical(internalHintPartical4);
	}

	/// <summary>
	/// A particle object that is null or has no ParticleSystem is skipped.
	/// </summary>
	private static void StopPartical(GameObject partical) {
		if (partical == null) {
			return;
		}
		ParticleSystem system = partical.GetComponent<ParticleSystem>();
		if (system != null) {
			system.Stop();
		}
	}
}
