/*
 * Swaps a button's tk2d sprite and plays click or hover sounds according to the pointer flags on
 * its ControlMiniGameObject. ChangeTexture picks one branch by flag and calls switchTexture, which
 * records the applied sprite name in currentButton so that repeated events skip a redundant swap.
 * The ControlEvent condition always returns true.
 */
using UnityEngine;

class StrategyVampiresButtonStateType : StrategyType {

    /// <summary>
    /// Name of the last sprite that switchTexture applied; it is held on the strategy object, not
    /// per MiniGame.
    /// </summary>
    string currentButton = string.Empty;

    public StrategyVampiresButtonStateType(string Name) : base(Name) {

    }

    protected override void createActiveOperations() {
        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("ChangeTexture", ChangeTexture);
        AS.AddParam("Default", string.Empty);
        AS.AddParam("Down", string.Empty);
        AS.AddParam("Up", string.Empty);
        AS.AddParam("Hover", string.Empty);
        AS.AddParam("UpMusic", "Click");
        AS.AddParam("HoverMusic", "Enter");
        this.ASs.Add(AS);
    }

    protected override void createCheckOperations() {
        ConditionShower CS = null;
        CS = ConditionShower.CreateConditionShower("ControlEvent", ControlEvent);
        this.CSs.Add(CS);
    }

    /// <summary>
    /// Flags are checked in the order down, up, enter, exit, and only the first true one acts.
    /// Parameters follow the AddParam order: 0 Default, 1 Down, 2 Up, 3 Hover, 4 UpMusic, 5
    /// HoverMusic, and an empty sound name plays nothing. For example, fromUp with currentButton
    /// already equal to Parameters[2] skips the swap but still plays UpMusic in the Sounds group.
    /// </summary>
    public bool ChangeTexture(MiniGame mg, string[] Parameters) {

        tk2dSprite clickedObject = mg.gameObject.transform.GetComponentInChildren<tk2dSprite>();
        ControlMiniGameObject controlObject = clickedObject.gameObject.GetComponent<ControlMiniGameObject>();

        if (controlObject.fromDown) {
            if (!currentButton.Equals(Parameters[1])) {
                switchTexture(clickedObject, Parameters[1]);
            }
        } else if (controlObject.fromUp) {
            if (!currentButton.Equals(Parameters[2])) {
                switchTexture(clickedObject, Parameters[2]);
            }
            if (Parameters[4].Length > 0) {
                GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", Parameters[4], false, 0);
            }
        } else if (controlObject.fromEnter) {
            if (Parameters[3].Length > 0 && !currentButton.Equals(Parameters[3])) {
                switchTexture(clickedObject, Parameters[3]);
            }
            if (Parameters[5].Length > 0) {
                GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", Parameters[5], false, 0);
            }
        } else if (controlObject.fromExit) {
            if (Parameters[3].Length > 0 && !currentButton.Equals(Parameters[0])) {
                switchTexture(clickedObject, Parameters[0]);
            }
        }
        return true;
    }

    /// <summary>
    /// GetSpriteIdByName gives a negative id for an unknown name; in that case only a warning is
    /// logged and currentButton keeps its old value.
    /// </summary>
    private bool switchTexture(tk2dSprite sprite, string name) {
        int texIndex = sprite.GetSpriteIdByName(name);
        if (texIndex >= 0) {
            currentButton = name;
            sprite.SwitchCollectionAndSprite(sprite.Collection, sprite.GetSpriteIdByName(name));
            return true;
        } else {
            Debug.LogWarning(string.Concat("Sprite is not found! ", name));
        }
        return true;
    }

    public bool ControlEvent( MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign ) {
        return true;
    }
}
