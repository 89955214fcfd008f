using UnityEngine;

public class MGTriggerHandler : MonoBehaviour
{
		// Use this for initialization
		void Start()
		{
		}
	
}
