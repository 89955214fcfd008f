/*
 * Evaluates one condition by finding, in the mini-game's named strategy, the first condition
 * shower whose name matches and passing it the stored parameters, values and sign.
 */
using System;
using UnityEngine;

[Serializable]
public class Condition{
	[SerializeField]
	private ConditionHelper _helper = new ConditionHelper(string.Empty, string.Empty);

	public ConditionHelper helper
	{
		get { return _helper; }
		set { _helper = value; }
	}

	public bool Check( MiniGame mg )
	{
		var showers = mg.myMix.getStrategy( helper.strategyName ).getConditionShowers();

		for( int i = 0; i < showers.Count; i++)
		{
			ConditionShower c = showers[i];

			if( c.Name == helper.strategyOperation )
			{
				return c.ConditionOperation(mg, helper.paramValues, helper.valueValues, helper.sign);
			}
		}

		// A missing operation counts as a passed condition.
		return true;
	}
}
