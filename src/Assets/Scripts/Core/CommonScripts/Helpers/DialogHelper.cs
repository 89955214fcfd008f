/*
 * Starts dialogs and quick replicas, and tracks the sounds played for dialog lines. DialogProcess
 * points the dialogs manager at the requested dialog and resets its finish callbacks. It creates
 * the dialog window from a prefab only when no "DialogWindow" is open yet. PlaySound and
 * ClearDialogSounds share the static dialogSounds list: each play first stops the newest tracked
 * sound and prunes null entries, then appends the new sound.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DialogHelper
{

    /// <summary>
    /// Holds every SoundObject that PlaySound has returned, newest last; ClearDialogSounds removes
    /// entries that have become null.
    /// </summary>
    public static List< SoundObject > dialogSounds = new List< SoundObject >();

    public static void DialogProcess( string replica )
    {
        DialogProcess( replica, null );
    }

    public static void DialogProcess( string replica, DialogsManager.OnDialogFinishedDelegate OnDialogFinished )
    {
        // Получаем ссылку на класс
        GlobalsBridge.Instance.DialogsManager.CurrentDialog = GlobalsBridge.Instance.DialogsManager.GetDialog( replica );
        GlobalsBridge.Instance.DialogsManager.WindowToRemove = string.Empty;

        // Clearing comes before the subscription, so a callback passed in is added after the reset
        // instead of being wiped by it.
        GlobalsBridge.Instance.DialogsManager.ClearFinishEvents();

        if ( OnDialogFinished != null )
        {
            GlobalsBridge.Instance.DialogsManager.OnDialogFinished += OnDialogFinished;
        }

        GameObject go = null;

        if( GlobalsBridge.Instance.WindowsManager.GetWindow( "DialogWindow" ) != null ) //окно уже было
        {
            return;
        }

        go = ( GameObject )Object.Instantiate( Resources.Load( "Prefabs/Dialogs/DialogWindow" ) );

        Window wnd = null;

        if( go != null )
        {
            // Drops the "(Clone)" suffix so the instance carries the prefab's own name.
            go.name = go.name.Replace( "(Clone)", string.Empty );

            wnd = go.GetComponent< Window >();
        }

        if( wnd != null )
        {
            GlobalsBridge.Instance.WindowsManager.ShowWindow( wnd, null ); // Вызывать события окна " Show "
        }
    }

    public static void ReplicaProcess( string replica )
    {
        QuickReplicaController.ShowQuickReplica( replica );
    }

    public static void ReplicaStop()
    {
        QuickReplicaController.HideQuickReplica();
    }

    public static void ClearDialogSounds()
    {
        dialogSounds.TrimExcess();
        int count = dialogSounds.Count;
        if( count > 0 && dialogSounds[ count - 1 ] != null )
            dialogSounds[ count - 1 ].Stop( 0.125f );

        for( int i = 0; i < count; i++ )
        {
            if( dialogSounds[ i ] == null )
            { //удаляем все пустые ссылки
                dialogSounds.RemoveAt( i );
                // After one null is removed the indices shift, so the scan restarts from the top.
                // Each restart also stops the current last entry again.
                ClearDialogSounds();
                break;
            }
        }
    }

    public static SoundObject PlaySound( DialogsManager.Replica replica )
    {
        ClearDialogSounds();

        // A sound is played when either the group or the name is set; with both empty nothing is
        // tracked and null is returned.
        if( !string.IsNullOrEmpty( replica.SoundGroup ) || !string.IsNullOrEmpty( replica.SoundName ) )
        {
            SoundObject sound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup( replica.SoundGroup,
                                                                                          replica.SoundName );
            dialogSounds.Add( sound );
            return sound;
        }

        return null;
    }
}
