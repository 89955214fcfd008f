/*
 * Declares a plain class with an empty constructor and empty Start and Update methods.
 */
using UnityEngine;


public class ParticlesController 
{
	public ParticlesController ()
	{
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
