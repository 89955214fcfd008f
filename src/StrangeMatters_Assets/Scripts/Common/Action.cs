/*
 * Stores an editor-serializable action: a strategy operation to run plus a list of conditions
 * joined by logic signs. The signs list is kept one shorter than the conditions list, so
 * createCondition and removeCondition add and drop signs alongside conditions. Perform and the
 * condition checks both look up operations by name in the mini-game's strategy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Action{
	[SerializeField]
	private ActionHelper _helper = new ActionHelper(string.Empty, string.Empty);
	[SerializeField]
	private string _myParameters = string.Empty;
	[SerializeField]
	private List<Condition> _Conditions = new List<Condition>();
	[SerializeField]
	private List<SIGN_LOGIC> _ConditionSigns = new List<SIGN_LOGIC>();

	[NonSerialized]
	public bool foldOutOpen = true;

	public ActionHelper helper
	{
		get { return _helper; }
		set { _helper = value; }
	}
	
	public string myParameters
	{
		get { return _myParameters; }
		set { _myParameters = value; }
	}
	
	public List<Condition> Conditions
	{
		get { return _Conditions; }
		set { _Conditions = value; }
	}

	public List<SIGN_LOGIC> ConditionSigns
	{
		get { return _ConditionSigns; }
		set { _ConditionSigns = value; }
	}

	public void createCondition()
	{
		Conditions.Add( new Condition() );

		if( Conditions.Count > 1 )
			createConditionSign(SIGN_LOGIC.AND);
	}
	
	public void createConditionSign(SIGN_LOGIC sign)
	{
		ConditionSigns.Add(sign);
	}
	
	/// <summary>
	/// Sign i sits between conditions i and i+1, so removing condition 2 of three drops sign 1, and
	/// removing condition 0 drops sign 0.
	/// </summary>
	protected void removeConditionSign(int index)
	{
		ConditionSigns.RemoveAt( index > 0 ? index - 1 : index );
	}

	public Condition getCondition(int index)
	{
		return Conditions[index];
	}

	public void removeCondition(int index)
	{
		if( Conditions.Count > 1 ) removeConditionSign(index);
		
		Conditions.RemoveAt(index);
	}
	
	public int getNumberOfCondition()
	{
		return Conditions.Count;
	}
	
	/// <summary>
	/// Returns one result per condition, in order; the signs are not applied here.
	/// </summary>
	public List<bool> CheckConditions( MiniGame mg )
	{
		List<bool> values = new List<bool>();
		foreach( var cond in Conditions )
		{
			values.Add(CheckCondition(cond, mg));
		}
		return values;
	}
	
	/// <summary>
	/// Runs every action shower whose Name equals the operation, not just the first.
	/// </summary>
	public void Perform( MiniGame mg )
	{
		var showers = mg.myMix.getStrategy( helper.strategyName ).getActionShowers();

		foreach( ActionShower a in showers )
		{            
			if( a.Name == helper.strategyOperation )
			{
				a.ActionOperation( mg, helper.paramValues );
			}
		}
	}
	
	public bool CheckCondition( Condition cond, MiniGame mg )
	{
		return cond.Check( mg );
	}
}
