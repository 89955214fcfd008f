/*
 * Advances the vampires tutorial by one phase when the tunnel scene starts, but only while the
 * tutorial is active and waiting on its GoDown phase.
 */
using UnityEngine;

public class TunnelScript : MonoBehaviour
{
	
	 void Start () 
	{
		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.GoDown)
	    	{
	    		StrategyVampiresTutorial.ShowNextPhase();
	    	}
	}
}
