/*
 * Shows a counter bubble with how many journal notes have become available since the player last
 * saw them. The count is the number of note triggers currently true minus a total kept in the
 * player's save. Awake subscribes to every note trigger and, until it is set, to the
 * tutorial-choice trigger. Each trigger change then recomputes the count. During the early
 * tutorial, or while the object is inactive, the saved total is moved up instead, so those notes
 * never show. Positive counts appear after a three-second delay, while zero hides the bubble and
 * marks everything as seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JournalNumericInInventoryPanel : MonoBehaviour, TriggerManager.ITriggerListener
{
    /// <summary>
    /// Holds the last instance to run Awake.
    /// </summary>
    public static JournalNumericInInventoryPanel instance = null;

    public tk2dTextMesh numericText;
    
    PlayersManager PM = null;
    JournalManager JM = null;
    TriggerManager TM = null;

    private void Awake()
    {
        instance = this;
        PM = GlobalsBridge.Instance.PlayersManager;
        JM = GlobalsBridge.Instance.JournalManager;
        TM = GlobalsBridge.Instance.TriggerManager;
        // Добавляем триггеры из кода
        foreach (JournalManager.JournalNote jn in JM.Notes)
        {
            GlobalsBridge.Instance.TriggerManager.AddListener(jn.Trigger, this);
        }

        // The tutorial-choice trigger is watched only while it is still false, so counting starts
        // once it turns true.
        if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.FalseState)
               GlobalsBridge.Instance.TriggerManager.AddListener("Tutorial_Was_Choosed",this);
    }

    private void OnEnableInterface()
    {
        HideBubble();
        if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.TrueState)
        {
            // Numbers are shown only outside the tutorial or once it has reached the JournalCheck
            // phase.
            if ((!StrategyVampiresTutorial.IsTutorialActive()) ||
                (StrategyVampiresTutorial.GetCurrentPhase() >= StrategyVampiresTutorial.Phase.JournalCheck))
            {
                SetRightNumbers();
            }
        }
    }

     void SetRightNumbers()
    {
        int trueOnes = GetNumberOfTrueTriggers();

        numericText.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;

        // Unseen notes are true note triggers minus the count stored in the save: 7 true and 5
        // stored shows 2.
        SetInternalNumber(trueOnes - PM.Players.CurrentPlayer.save.JournalCountOfOpenNotes);
    }

    public void SetNumber(int number)
    {
        // Если туториал активен - то уходим
        if ((StrategyVampiresTutorial.IsTutorialActive() &&
            StrategyVampiresTutorial.GetCurrentPhase() < StrategyVampiresTutorial.Phase.JournalCheck)
            || !gameObject.activeInHierarchy)
        {
            // Marks everything set so far as seen, so notes opened during the early tutorial never
            // appear in the bubble.
            int trueOnes = GetNumberOfTrueTriggers();
            PM.Players.CurrentPlayer.save.JournalCountOfOpenNotes = trueOnes;
            return;
        }
        StopCoroutine("SetNumber");
        // если число больше нуля - то выводим с 3 секундной паузой
        if (number > 0)
             StartCoroutine(SetNumber(3f, number));
        else // иначе сразу
            SetInternalNumber(number);


    }

    IEnumerator SetNumber(float seconds, int number)
    {
        yield return new WaitForSeconds(seconds);
        SetInternalNumber(number);
    }

    void HideBubble()
    {
        numericText.transform.parent.gameObject.TransparentSprite();
        numericText.text = string.Empty;
    }
    void ShowBubble(string text)
    {
        numericText.transform.parent.gameObject.WhiteSprite();
        numericText.text = text;
    }

    void SetInternalNumber(int number)
    {
        // A positive number shows the bubble and signals the journal button. Zero or less hides it
        // and stores the current true count as seen, so later counts start from there.
        if (number > 0)
        {
            ShowBubble(number.ToString());
            if (JournalButton.instance != null)
                JournalButton.instance.BubbleSignal();
        }
        else
        {
            HideBubble();
            int trueOnes = GetNumberOfTrueTriggers();
            PM.Players.CurrentPlayer.save.JournalCountOfOpenNotes = trueOnes;
        }
        // maxChars is set to the text length plus one before Commit rebuilds the mesh, and the
        // position saved beforehand is restored afterwards.
        Vector3 oldPos = numericText.transform.position;
        numericText.maxChars = numericText.text.Length + 1;
        numericText.Commit();
        numericText.transform.position = oldPos;
    }

    #region ITriggerListener Members

    public void OnTriggerChanged(string triggerName)
    {
        if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.TrueState)
        {
            SetNumber(GetOpenNotes());
        }
    }

    public int GetOpenNotes()
    {
        return GetNumberOfTrueTriggers() - PM.Players.CurrentPlayer.save.JournalCountOfOpenNotes;
    }

    public int GetAllDiscoveredNotes()
    {
        return GetNumberOfTrueTriggers();
    }
    #endregion
    int GetNumberOfTrueTriggers()
    {
        // For each trigger, every note with that trigger name adds one if the trigger is true, so
        // two notes sharing a trigger count twice.
        Dictionary<string, TriggerManager.TriggerState> triggers = TM.GetAllTriggers();
        int trueOnes = 0;
        foreach (KeyValuePair<string, TriggerManager.TriggerState> t in triggers)
        {
            foreach (JournalManager.JournalNote jn in JM.Notes)
            {
                if (jn.Trigger == t.Key)
                {
                    if (t.Value == TriggerManager.TriggerState.TrueState)
                        trueOnes++;
                }
            }
        }

        return trueOnes;
    }

    void OnDisable()
    {
        StopCoroutine("SetNumber");
    }

    private void OnDestroy()
    {
        // The listener is removed only outside the editor.
        if (!Application.isEditor)
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
    }
}
