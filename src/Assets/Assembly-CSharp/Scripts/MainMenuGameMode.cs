/*
 * Keeps the main menu's normal/advance mode buttons in step with the game mode stored in
 * HintSettingsManager. Writing CurrentType stores the mode there, raises OnGameModeChanged and
 * sets a trigger for the chosen mode. Init and SetModeType then restyle the two buttons, move the
 * crown beside the chosen one and pass the mode's name to DifficultyLevel. Init does nothing
 * unless a current player with a save exists, and it records the mode in tempTypeOfGame so that
 * ReconstructionOfModeType can later write it back.
 */
using HintSettings;
using pumpkin.swf.events;
using UnityEngine;

public class MainMenuGameMode : MonoBehaviour
{
    public GameObject NormalMode;
    public GameObject AdvanceMode;
    public GameObject Crown;

	public DifficultyLevel DifficultyLevel;

    public delegate void OnGameModeChangedDelegate(TYPE_OF_GAME curMode);
    /// <summary>
    /// Static, so subscribers hear about changes made through any instance. It is raised in the
    /// CurrentType setter before the triggers are set.
    /// </summary>
    public static event OnGameModeChangedDelegate OnGameModeChanged;

    /// <summary>
    /// The mode captured by the last Init that found a player save. ReconstructionOfModeType
    /// restores this value.
    /// </summary>
    private TYPE_OF_GAME tempTypeOfGame;
    /// <summary>
    /// Holds no state of its own: both get and set go through HintSettingsManager.Instance.
    /// </summary>
    public TYPE_OF_GAME CurrentType
    {
        set
        {
            HintSettingsManager.Instance.CurrentType = value;
            if (OnGameModeChanged != null)
                OnGameModeChanged(value);


			if (value == HintSettings.TYPE_OF_GAME.NORMAL)
				GlobalsBridge.Instance.TriggerManager.SetTrigger("NormalModeWasUsed", true);

			// "Tutorial_Was_Choosed" is read in PrisonScript: while it is still undefined, the
			// tutorial window may be offered on return visits.
			if (value == HintSettings.TYPE_OF_GAME.ADVANCE)
				GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Tutorial_Was_Choosed");

        }
        get
        {
            return HintSettingsManager.Instance.CurrentType;
        }
    }


	void Start()
	{
		Init();
	}

    public void Init()
    {
        // Both the player and its save must be non-null. Otherwise the buttons keep their current
        // look and tempTypeOfGame is left unchanged.
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
            if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save != null)
            {
                switch (CurrentType)
                {
                    case TYPE_OF_GAME.NORMAL:
                        SetCheck(NormalMode);
                        SetUnCheck(AdvanceMode);
                        SetNormalName();
                        break;
                    case TYPE_OF_GAME.ADVANCE:
                        SetCheck(AdvanceMode);
                        SetUnCheck(NormalMode);
                        SetAdvanceName();
                        break;       
                }
				
              tempTypeOfGame = CurrentType;
            }
    }

    /// <summary>
    /// Re-runs Init, so the buttons show the stored mode each time this handler fires.
    /// </summary>
    private void OnAnimatedWindowShowStarted()
    {
        Init();
    }

    /// <summary>
    /// Expects go to have a child named "Sprite9" that carries both a tk2dBaseSprite and a
    /// SlicedSpriteButton. The button's default sprite becomes "ButtonChoosed", and the crown moves
    /// to 11 units above that sprite's y, keeping its own x and z.
    /// </summary>
    private void SetCheck(GameObject go)
    {
        tk2dBaseSprite spr = go.transform.Find("Sprite9").GetComponent<tk2dBaseSprite>();
        SlicedSpriteButton ssButton = go.transform.Find("Sprite9").GetComponent<SlicedSpriteButton>();
        int validSpriteId = spr.GetSpriteIdByName("ButtonChoosed");
        ssButton.SetButtonDefaultSpriteId(validSpriteId);


        Crown.transform.position = new Vector3(Crown.transform.position.x, spr.transform.position.y + 11.0f, Crown.transform.position.z);
        Crown.WhiteSprite().MakePixelPerfect();
    }

    /// <summary>
    /// Counterpart of SetCheck: it restores "ButtonNormal" and leaves the crown where it is.
    /// </summary>
    private void SetUnCheck(GameObject go)
    {
        tk2dBaseSprite spr = go.transform.Find("Sprite9").GetComponent<tk2dBaseSprite>();
        SlicedSpriteButton ssButton = go.transform.Find("Sprite9").GetComponent<SlicedSpriteButton>();
        int validSpriteId = spr.GetSpriteIdByName("ButtonNormal");
        ssButton.SetButtonDefaultSpriteId(validSpriteId);
    }
    /// <summary>
    /// Assigning CurrentType already updates HintSettingsManager, fires the event and sets the
    /// triggers. The switch then only restyles, and its assignment writes the same value again.
    /// </summary>
    public void SetModeType(TYPE_OF_GAME cType)
    {
        CurrentType = cType;
        switch (CurrentType)
        {
            case TYPE_OF_GAME.NORMAL:
                SetCheck(NormalMode);
                SetUnCheck(AdvanceMode);
                HintSettingsManager.Instance.CurrentType = HintSettings.TYPE_OF_GAME.NORMAL;
                SetNormalName();
                break;
            case TYPE_OF_GAME.ADVANCE:
                SetCheck(AdvanceMode);
                SetUnCheck(NormalMode);
                HintSettingsManager.Instance.CurrentType = HintSettings.TYPE_OF_GAME.ADVANCE;
                SetAdvanceName();
                break;
        }
    }

	public void SetNormalName()
	{
		DifficultyLevel.SetNormalName();
	}

	public void SetAdvanceName()
	{
		DifficultyLevel.SetAdvanceName();
	}

    public void SetNormalModeType()
    {
        SetModeType(TYPE_OF_GAME.NORMAL);
    }

    public void SetAdvanceModeType()
    {
        SetModeType(TYPE_OF_GAME.ADVANCE);
    }

    /// <summary>
    /// Goes through the setter, so the event and the mode trigger fire again before Init restyles
    /// the buttons.
    /// </summary>
    private void ReconstructionOfModeType()
    {
        CurrentType = tempTypeOfGame;
        Init();
    }
}
