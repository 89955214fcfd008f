/*
 * Plays the particle system while the pointer is over the child DeviceInput and keeps it stopped
 * otherwise, starting stopped. A missing input or particle system is simply skipped.
 */
using UnityEngine;

public class MainMenuParticleSwitcher : MonoBehaviour {

	public ParticleSystem PS;
	
	DeviceInput devInput;
	
	
	private void Start () {
		
		devInput = GetComponentInChildren<DeviceInput>();
		if(devInput != null){
			devInput.OnEnter += OnEnter;
			devInput.OnExit += OnExit;
		}
		
		if(PS != null)
			PS.Stop();
	}
	
	
	private void OnEnter(GameObject go){
		if(PS != null)
			PS.Play();
	}
	
	private void OnExit(GameObject go){ 
		if(PS != null)
			PS.Stop();
	}
	
}
