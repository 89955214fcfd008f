/*
 * Hands itself to MGDesk on Awake; localName supplies the desk's text.
 */
using UnityEngine;
using System;

public class MGInstructions : MonoBehaviour
{
	public string localName = String.Empty;
	
	void Awake()
	{
		MGDesk.mgInstructions = this;
	}
	
}
