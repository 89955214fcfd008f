/*
 * Lets scripts set and test the ObjectPassType component found under the mini-game, by its pass
 * type and by its trigger sequence index. Enum choices travel as strings tagged with
 * Shower.ENUM_NAME, so each operation strips that marker before parsing or comparing.
 * GetStrategyTypeEnumValues supplies the PassType names for the enum parameters.
 */
using System;
using UnityEngine;

internal class StrategyVampiresObjectPassType : StrategyType 
{
	public StrategyVampiresObjectPassType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action = null;
		
		action = ActionShower.CreateActionShower ("SetObjectPassType", new LaunchOperation (SetObjectPassType));
		// The default is the first PassType name.
		action.AddEnumParam ("PassType", Enum.GetNames(typeof(ObjectPassType.PassType))[0]);
		ASs.Add (action);
	}
	
	protected override void createCheckOperations ()
	{
		ConditionShower cODPs = null;
		
		cODPs = ConditionShower.CreateConditionShower ("GetObjectPassType", new CheckOperation (GetObjectPassType));
		cODPs.AddEnumValues ("PassType", Enum.GetNames (typeof(ObjectPassType.PassType))[0]);
		CSs.Add (cODPs);

		cODPs = ConditionShower.CreateConditionShower ("GetObjectTrigSequence", new CheckOperation (GetObjectTrigSeq));
		cODPs.AddValues ("TrigSequence", "0");
		CSs.Add (cODPs);
		
		cODPs = ConditionShower.CreateConditionShower ("GetObjectPassTypeAndTrigSeq", new CheckOperation (GetObjectPassTypeAndTrigSeq));
		cODPs.AddEnumValues ("PassType", Enum.GetNames (typeof(ObjectPassType.PassType))[0]);
		cODPs.AddValues ("TrigSequence", "0");
		CSs.Add (cODPs);
	}

	public bool SetObjectPassType(MiniGame mg, string[] Parameters)
	{
		string res = Parameters [0].Replace(Shower.ENUM_NAME, string.Empty);
		// Unlike the checks, this has no try block. An unknown name makes Enum.Parse throw, and a
		// missing ObjectPassType component also throws.
		mg.GetComponentInChildren<ObjectPassType>().SetType((ObjectPassType.PassType)Enum.Parse(typeof(ObjectPassType.PassType), res));
		return true;
	}

	public bool GetObjectPassType(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		try{
			string res = Values[0].Replace(Shower.ENUM_NAME, string.Empty);
			// Any failure, such as no ObjectPassType under the mini-game, makes the check false
			// instead of throwing.
			return OperationComparator.CompareFromCondition
				(mg.GetComponentInChildren<ObjectPassType>().Type.ToString(), res, Sign);
		}
		catch
		{
			return false;
		}
	}
	public bool GetObjectTrigSeq(MiniGame mg, string[] Parameters,
	                             string[] Values, SIGN_COMPARE Sign)
	{
		// The sequence index is compared as a string against the TrigSequence value, default "0".
		return OperationComparator.CompareFromCondition
				(mg.GetComponentInChildren<ObjectPassType>().SequenceIndex.ToString(), Values[0], Sign);
	}

	public bool GetObjectPassTypeAndTrigSeq(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		try{
			string res = Values[0].Replace(Shower.ENUM_NAME, string.Empty);
			// One Sign governs both parts, so NOTEQUAL needs the type and the index both to
			// differ. Values[1] is parsed as an int, and a bad number fails the check.
			return OperationComparator.CompareFromCondition
				(mg.GetComponentInChildren<ObjectPassType>().Type.ToString(), res, Sign) &&
				OperationComparator.CompareFromCondition
				(mg.GetComponentInChildren<ObjectPassType>().SequenceIndex, int.Parse(Values[1]), Sign);
		}
		catch
		{
			return false;
		}
	}
	public override string[] GetStrategyTypeEnumValues()
	{
		return Enum.GetNames(typeof(ObjectPassType.PassType));
	}
}
