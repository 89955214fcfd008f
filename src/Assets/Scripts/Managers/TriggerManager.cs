using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the structure of array of all triggers which we may check or use
/// </summary>
public class TriggerManager {
	#region Enums
	public enum TriggerState {
		UnAssigned,
        FalseState,
        TrueState,
        /// <summary>
        /// All four names share one value, so a comparison against any of them matches the same
        /// entries, and a switch can hold a case for only one of them.
        /// </summary>
        Undefined = UnAssigned, NoneState = UnAssigned, FalsePersistState = UnAssigned, // other names callers use for "never set"
	}
	#endregion

    #region Listener Declarations

    /// <summary>
    /// Represents a trigger listener
    /// </summary>
    public interface ITriggerListener {

        /// <summary>
        /// Gets called when a trigger changed its state
        /// </summary>
        /// <param name="triggerName">Changed Trigger Name</param>
        void OnTriggerChanged(string triggerName);
    }

    #endregion

	#region Functions and Methods
	#region Protected Variables
	/// <summary>
	/// This is the same dictionary object as the current player's save, so every SetTrigger writes
	/// straight into that save's table.
	/// </summary>
	protected Dictionary<string, TriggerState> _Triggers;
    #endregion

    /// <summary>
    /// Keys are lowercased trigger names. The removal paths never leave a key mapped to an empty
    /// list.
    /// </summary>
    public Dictionary<string, List<MonoBehaviour>> ListenersTable = new Dictionary<string, List<MonoBehaviour>>();
	#region Constructors
	public TriggerManager() {
		// With no current player, _Triggers stays null. Every read or write below needs it set, so
		// call UpdateTriggersToCurrentPlayer again once a player exists.
		UpdateTriggersToCurrentPlayer();
	}

	#endregion
    #region Guts
    /// <summary>
    /// Gets all triggers of the current player
    /// </summary>
    public Dictionary<string, TriggerState> Triggers {
        get {
            return _Triggers;
        }
    }
    /// <summary>
    /// Updates current triggers to current player's ones
    /// </summary>
    public void UpdateTriggersToCurrentPlayer() {
		// Run this again after the current player changes, since _Triggers keeps pointing at the
		// previous player's table.
		if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			// The save is loaded only when none is held yet, so a save that is already loaded is
			// reused as is.
			if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save == null)
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.Load();
			
		    _Triggers = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Triggers;
		}
    }
    /// <summary>
    /// Gets whole triggers table
    /// </summary>
    public Dictionary<string, TriggerState> GetAllTriggers() {
        return Triggers;
    }
    /// <summary>
    /// Sets the triggerName to true state
    /// </summary>
    /// <param name="triggerName">the trigger ID</param>
    public void SetTriggerTrue(string triggerName) {
        SetTrigger(triggerName, true);
    }

    /// <summary>
    /// Sets the triggerName to false state
    /// </summary>
    /// <param name="triggerName">the trigger ID</param>
    public void SetTriggerFalse(string triggerName) {
        SetTrigger(triggerName, false);
    }

    /// <summary>
    /// Names match case-insensitively through lowercasing. A missing name reads as UnAssigned.
    /// </summary>
    public TriggerState GetTriggerState(string triggerName) {
        string _name = triggerName.ToLower();
        if (Triggers.ContainsKey(_name)) return Triggers[_name];
        else return TriggerState.UnAssigned;
    }

    public TriggerState GetLevelTriggerState(string levelName, string triggerName) {
        // The key is the level and trigger names joined by "_", e.g. "Crypt","Door" ->
        // "crypt_door". Note that ("a_b","c") and ("a","b_c") end up on the same key.
        return GetTriggerState(levelName + "_" + triggerName);
    }

	/// <summary>
	/// Checks if trigger is in state true
	/// </summary>
	/// <param name="triggerName">Check trigger</param>
	public bool IsTriggerStateTrue(string triggerName) {
        string _name = triggerName.ToLower();
        // An UnAssigned or missing entry counts as not true.
        if (Triggers.ContainsKey(_name) && Triggers[_name] == TriggerState.TrueState) return true;
        else return false;
    }

	/// <summary>
	/// Checks if trigger is in state false.
	/// </summary>
	/// <returns>true, if trigger state is false, false, otherwise</returns>
	/// <param name="triggerName">Check trigger</param>
    public bool IsTriggerStateFalse(string triggerName) {
        string _name = triggerName.ToLower();
        // A missing name counts as false, but a stored UnAssigned entry returns false here and in
        // IsTriggerStateTrue alike.
        if (!Triggers.ContainsKey(_name) || (Triggers.ContainsKey(_name) && Triggers[_name] == TriggerState.FalseState)) return true;
        else return false;
    }

    /// <summary>
    /// Sets the triggerName to true state, which includes level name
    /// </summary>
    /// <param name="levelName">name of level, we are adding trigger to</param>
    /// <param name="triggerName">the trigger ID</param>
    public void SetLevelTriggerTrue(string levelName, string triggerName) {
        SetTrigger(levelName + "_" + triggerName, true);
    }

    /// <summary>
    /// Sets the triggerName to false state, which includes level name
    /// </summary>
    /// <param name="levelName">name of level, we are adding trigger to</param>
    /// <param name="triggerName">the trigger ID</param>
    public void SetLevelTriggerFalse(string levelName, string triggerName) {
        SetTrigger(levelName + "_" + triggerName, false);
    }

    /// <summary>
    /// Sets the triggerName to a given state
    /// </summary>
    /// <param name="triggerName">the trigger ID</param>
    /// <param name="state">the state true or false</param>
    public void SetTrigger(string triggerName, bool state) {
        SetTrigger(triggerName, (TriggerState)((state) ? TriggerState.TrueState : TriggerState.FalseState));
    }

    /// <summary>
    /// Changes state of required trigger
    /// </summary>
    /// <param name="triggerName">Trigger name.</param>
    /// <param name="state">Trigger state</param>
    public void SetTrigger(string triggerName, TriggerState state) {
        string _name = triggerName.ToLower();
        // Replaces any earlier state, so each name keeps exactly one entry.
        if ( !Triggers.ContainsKey( _name ) ) Triggers.Add( _name, state ); else { Triggers.Remove( _name ); Triggers.Add( _name, state ); }
        // Listeners are told on every call, even when the state did not change.
        NotifyListeners(triggerName);
    }

    public void AddListener(string triggerName, MonoBehaviour listener) {
        // Only components implementing ITriggerListener are kept; any other component is dropped
        // silently.
        if (listener as ITriggerListener == null) return;

        string _name = triggerName.ToLower();
        if (ListenersTable.ContainsKey(_name)) {
            // A second registration of the same listener is ignored, so it is called once per
            // change.
            if (!ListenersTable[_name].Contains(listener))
                ListenersTable[_name].Add(listener);
        } else {
            ListenersTable.Add(_name, new List<MonoBehaviour>() { listener });
        }
    }

    public void RemoveListener(string triggerName, MonoBehaviour listener) {
        if (listener as ITriggerListener == null) return;

        string _name = triggerName.ToLower();
        if (ListenersTable.ContainsKey(_name)) {
            ListenersTable[_name].Remove(listener);
            // Drop the key once its list is empty, so the table holds only non-empty lists.
            if (ListenersTable[_name].Count == 0)
                ListenersTable.Remove(_name);
        }
    }

    public void RemoveListener(MonoBehaviour listener) {
        if (listener as ITriggerListener == null) return;

        // Keys are collected and deleted after the loop, because removing from a Dictionary while
        // enumerating it throws.
        List<string> keysToRemove = new List<string>();
        foreach (var pair in ListenersTable) {
            if (pair.Value.Contains(listener))
                pair.Value.Remove(listener);

            if (pair.Value.Count == 0)
                keysToRemove.Add(pair.Key);
        }

        for (int i = 0; i < keysToRemove.Count; i++) ListenersTable.Remove(keysToRemove[i]);
    }

    public void NotifyListeners(string triggerName) {
        string _name = triggerName.ToLower();
        if (ListenersTable.ContainsKey(_name)) {
            List<MonoBehaviour> toNotifyList = ListenersTable[_name];
            for (int i = 0; i < toNotifyList.Count;) {
                // Destroyed components compare equal to null under Unity's operator, so they are
                // pruned here. i only advances when nothing was removed.
                if (toNotifyList[i] != null) {
                    (toNotifyList[i] as ITriggerListener).OnTriggerChanged(_name);
                    i++;
                } else {
                    toNotifyList.RemoveAt(i);
                    // After the last entry goes, Count is 0, so the loop ends right after the key
                    // is removed.
                    if (toNotifyList.Count == 0)
                        ListenersTable.Remove(_name);
                }
            }
        }
    }
    #endregion
	#endregion 
}
