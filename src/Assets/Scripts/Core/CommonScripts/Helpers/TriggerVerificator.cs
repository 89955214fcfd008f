/*
 * Thin wrappers around the trigger manager for level triggers and global triggers. Each setter
 * reads the current state first and calls the manager's setter only when the state differs, so a
 * repeated set does not call it again. GetLevelTrigger returns true only for TrueState; every
 * other state reads as false.
 */
using UnityEngine;

public static class TriggerVerificator
{

    public static bool GetLevelTrigger( string levelName, string trigger )
    {
        return GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState( levelName, trigger ) ==
               TriggerManager.TriggerState.TrueState;
    }

    public static void SetTriggerLevelTrue( string levelName, string trigger )
    {
        // The true-setter is skipped only when the state is already TrueState, so it runs from any
        // other state.
        if( GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState( levelName, trigger ) !=
            TriggerManager.TriggerState.TrueState )
            GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue( levelName, trigger );
    }

    public static void SetTriggerLevelFalse( string levelName, string trigger )
    {
        if( GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState( levelName, trigger ) !=
            TriggerManager.TriggerState.FalseState )
            GlobalsBridge.Instance.TriggerManager.SetLevelTriggerFalse( levelName, trigger );
    }

    public static void SetTriggerTrue( string trigger )
    {
        if( GlobalsBridge.Instance.TriggerManager.GetTriggerState( trigger ) !=
            TriggerManager.TriggerState.TrueState )
            GlobalsBridge.Instance.TriggerManager.SetTriggerTrue( trigger );
    }

    public static void SetTriggerFalse( string trigger )
    {
        if( GlobalsBridge.Instance.TriggerManager.GetTriggerState( trigger ) !=
            TriggerManager.TriggerState.FalseState )
            GlobalsBridge.Instance.TriggerManager.SetTriggerFalse( trigger );
    }
}
