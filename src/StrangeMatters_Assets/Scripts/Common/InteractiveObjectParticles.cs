/*
 * Controls a particle effect placed under an interactive object and tells the shared particles
 * manager when it finishes or is destroyed. The component's enabled flag doubles as the running
 * state: StopSystem clears it, and StartSystem plays only when it was off.
 */
using UnityEngine;

public class InteractiveObjectParticles : MonoBehaviour
{
	private ParticleSystem particles;
	private Camera srcCamera;

	void Awake()
	{
		particles = GetComponent<ParticleSystem>();
		srcCamera = WindowsManager.GetCameraThatContainsObject(transform.parent.gameObject);
	}

	public void StopSystem()
	{
		StopSystem(false);
	}

	public void StopSystem(bool clear)
	{
		if (particles == null)
			return;

		particles.Stop();
		if (clear)
		{
			particles.Clear();
		}
        enabled = false;
	}

	public void StartSystem()
	{
        if (enabled || particles == null) return;

		particles.Play();
        enabled = true;
	}

	/// <summary>
	/// Projects the parent's position through its own camera to screen space, then back into the
	/// hint FX camera's world, halfway to that camera's far clip plane.
	/// </summary>
	public void UpdateAfterZoom()
	{
		if (srcCamera == null) return;

		Camera fxCamera = LocationHint.GetHintFXCamera();
		if (fxCamera != null)
		{
			Vector3 pos2d = srcCamera.WorldToScreenPoint(transform.parent.position);
			Vector3 newPos = fxCamera.ScreenToWorldPoint(pos2d);
			newPos.z = fxCamera.transform.position.z + fxCamera.farClipPlane / 2;
			transform.position = newPos;
		}
	}

	void Update()
	{
		if(particles.particleCount == 0)
		{
			SwitchSystems(false);
		}
	}

	void SwitchSystems(bool destroy)
	{
		enabled = false;
		GlobalsBridge.Instance.InteractiveParticlesManager.SwitchSystem(this, destroy);
	}

	void OnDestroy()
	{
		SwitchSystems(true);
	}
}
