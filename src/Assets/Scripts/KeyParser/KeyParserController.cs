/*
 * Keeps the active parsers as a stack in which only the most recently added one stays enabled.
 * Removing a parser re-enables the new top, and the removed parser is always disabled, even when
 * it was not listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyParserController
{
	public List<KeyParser> Parsers = new List<KeyParser>();
	
	public void AddParser(KeyParser keyParser)
	{
		// A parser already listed is ignored, so showing it twice doesn't stack it twice.
		if(!Parsers.Contains(keyParser))
		{
			if(Parsers.Count>0)
				Parsers[Parsers.Count-1].enabled = false;
			
			keyParser.enabled = true;
			Parsers.Add(keyParser);
		}
	}
	
	public void RemoveParser(KeyParser keyParser)
	{
		if(Parsers.Contains(keyParser))
		{
			Parsers.Remove(keyParser);
			if(Parsers.Count>0)
				Parsers[Parsers.Count-1].enabled = true;
		}
		keyParser.enabled = false;
	}
}
