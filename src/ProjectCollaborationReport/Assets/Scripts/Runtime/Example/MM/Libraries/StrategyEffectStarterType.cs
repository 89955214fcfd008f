/*
 * Starts iTweenEvent tweens by name, either on the MiniGame's own object, on a child found under
 * it, or on an object found anywhere in the scene by name. Each action returns true once it
 * finishes, and the two object-based ones catch any exception.
 */
using System;
using UnityEngine;


public class StrategyEffectStarterType : StrategyType {
    public StrategyEffectStarterType(string Name) : base(Name) {
    }

    protected override void createActiveOperations() {
        ActionShower AS = null;

        AS = ActionShower.CreateActionShower("StartNamedTween", StartNamedTween);
        AS.AddParam("Name", string.Empty);
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("StartNamedTweenGlobal", StartNamedTweenOnObject);
        AS.AddParam("Name Object", string.Empty);
        AS.AddParam("Name Tween", string.Empty);
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("StartNamedTweenLocal", StartNamedTweenOnLocalObject);
        AS.AddParam("Object Name", string.Empty);
        AS.AddParam("Tween Name", string.Empty);
        this.ASs.Add(AS);
    }

    protected override void createCheckOperations() {
    }

    /// <summary>
    /// Plays every iTweenEvent on the MiniGame whose tweenName equals Parameters[0]; finding no
    /// match is not an error.
    /// </summary>
    public bool StartNamedTween(MiniGame mg, string[] Parameters) {
        var tweens = mg.GetComponents<iTweenEvent>();

        for (int i = 0; i < tweens.Length; i++) {
            if (tweens[i].tweenName == Parameters[0]) {
                tweens[i].Play();
            }
        }

        return true;
    }

    /// <summary>
    /// Registered under StartNamedTweenGlobal. Any exception, for example from a missing object or
    /// tween, is caught and only its message is logged.
    /// </summary>
    public bool StartNamedTweenOnObject(MiniGame mg, string[] Parameters) {
        try {
            iTweenEvent.GetEvent(GameObject.Find(Parameters[0]), Parameters[1]).Play();
        } catch (Exception e) {
            Debug.Log(e.Message);
        }
        return true;
    }

    /// <summary>
    /// Parameters[0] is a path under mg.transform for Transform.Find; a missing child throws, and
    /// the exception is caught and logged.
    /// </summary>
    public bool StartNamedTweenOnLocalObject(MiniGame mg, string[] Parameters) {
        try {
            GameObject GO = mg.transform.Find(Parameters[0]).gameObject;
            iTweenEvent.GetEvent(GO, Parameters[1]).Play();
        } catch (Exception e) {
            Debug.Log(e.Message);
        }
        return true;
    }

}
