/*
 * Calls a named method with Unity's BroadcastMessage, on an object under the MiniGame or on one
 * found anywhere in the scene by name. No condition operations are defined.
 */
using UnityEngine;

public class StrategyMethodCaller : StrategyType {

    public StrategyMethodCaller(string name) : base(name) {

    }

    protected override void createActiveOperations() {
        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("CallMethod", CallMethod);
        AS.AddParam("Object", string.Empty);
        AS.AddParam("Method", string.Empty);
        this.ASs.Add(AS);
        // тоже самое, но глобальный поиск.
        AS = ActionShower.CreateActionShower("CallMethodGlobal", CallMethodGlobal);
        AS.AddParam("Object", string.Empty);
        AS.AddParam("Method", string.Empty);
        this.ASs.Add(AS);
    }

    protected override void createCheckOperations() {
    }


    /// <summary>
    /// An empty Object parameter targets the MiniGame's own object; otherwise the child path is
    /// found with Transform.Find. BroadcastMessage reaches the object and its children, and
    /// DontRequireReceiver means no error if none has the method. Returns false only when the
    /// object is not found.
    /// </summary>
    public bool CallMethod(MiniGame mg, string[] Parameters) {
        GameObject obj = null;
        if (string.IsNullOrEmpty(Parameters[0])) {
            obj = mg.gameObject;
        } else {
            Transform objT = mg.transform.Find(Parameters[0]);
            if (objT != null) {
                obj = objT.gameObject;
            }
        }

        if (obj != null) {
            obj.BroadcastMessage(Parameters[1], SendMessageOptions.DontRequireReceiver);
            return true;
        }
        return false;
    }

    public bool CallMethodGlobal(MiniGame mg, string[] Parameters) {
        GameObject obj = GameObject.Find(Parameters[0]);
        if (obj) {
            obj.BroadcastMessage(Parameters[1], SendMessageOptions.DontRequireReceiver);
            return true;
        }
        return false;
    }
}
