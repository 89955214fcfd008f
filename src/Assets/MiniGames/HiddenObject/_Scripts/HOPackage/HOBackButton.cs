/*
 * Carries a level-backward action from the BackCamera object over to another HOBackButton. In the
 * HiddenObject interface state, OnEnableInterface copies the backward MiniGame's mix and actions
 * onto a new inactive holder object and destroys BackCamera. A second HOBackButton's Start then
 * finds that holder, copies the data onto its own MiniGame, initializes it and destroys the
 * holder, so the holder must exist before that Start runs.
 */
using UnityEngine;

public class HOBackButton : MonoBehaviour
{
    protected MiniGame myMG;

    protected GameObject intermediateObject;

    private void OnEnableInterface()
    {
        if( GameInterfaceManager.CurrentState != GameInterfaceManager.InterfaceState.HiddenObject )
        {
            return;
        }
        GameObject gameObject = GameObject.Find( "BackCamera" );
        if( gameObject != null )
        {
            this.intermediateObject = new GameObject( "HOBackButtonIntermediate" );
            MiniGame miniGame = this.intermediateObject.AddComponent<MiniGame>();
            ObjectPassType componentInChildren = gameObject.GetComponentInChildren<ObjectPassType>();
            if( componentInChildren.Type == ObjectPassType.PassType.LevelBackward )
            {
                // The MiniGame is taken from the pass object's parent first, with the pass object
                // itself as a fallback.
                MiniGame miniGame2 = componentInChildren.transform.parent.GetComponent<MiniGame>();
                if( miniGame2 == null )
                {
                    miniGame2 = componentInChildren.GetComponent<MiniGame>();
                }
                miniGame.myMix = miniGame2.myMix;
                miniGame.Actions.Clear();
                miniGame.Actions = miniGame2.Actions;
                miniGame.Init();
                componentInChildren.DestroyFalseCollider();
                DestroyImmediate( gameObject );
                this.intermediateObject.SetActive( false );
            }
        }
    }

    private void Start()
    {
        HOBackButton[] array = ( HOBackButton[] )FindObjectsOfType( typeof( HOBackButton ) );
        // With fewer than two buttons there is no other instance that could own a holder.
        if( array.Length < 2 )
        {
            return;
        }
        for( int i = 0; i < array.Length; i++ )
        {
            if( array[i].intermediateObject != null )
            {
                if( this.myMG == null )
                {
                    this.myMG = base.gameObject.AddComponent<MiniGame>();
                }
                MiniGame component = array[i].intermediateObject.GetComponent<MiniGame>();
                this.myMG.myMix = component.myMix;
                this.myMG.Actions.Clear();
                this.myMG.Actions = component.Actions;
                this.myMG.Init();
                base.gameObject.GetComponent<ControlMiniGameObject>().InitMiniGame();
                DestroyImmediate( array[i].intermediateObject );
                // Only the first holder found is used.
                return;
            }
        }
    }
}
