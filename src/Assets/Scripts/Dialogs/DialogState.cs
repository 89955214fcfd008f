/*
 * A triggered state that presets its default name and its type name for dialog use.
 */
using UnityEngine;

public class DialogState : TriggeredState
{
    public DialogState() : base("NewDialogState")
    {
        typeName = "DialogState";
    }
}
