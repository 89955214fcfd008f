/*
 * A window opened and closed by two sprite sequencers. Each call enables one sequencer, plays it,
 * and moves the active collider to the first phase of the other sequencer, so the next click there
 * runs the reverse.
 */
using UnityEngine;

public class SittingRoomHOWindow : SittingRoomHOBoxAndWindow
{
	public SmoothSpritesSequencer OpenSeq;	
	public SmoothSpritesSequencer CloseSeq;

	public override void Start ()
	{
		base.Start();
		
		CloseSeq.phases[0].collider.enabled = false;
		OpenSeq.phases[0].collider.enabled = true;
	}
	
	public void OpenProcess()
	{
		if (!isOpen)
		{
			OpenSeq.enabled = true;
			CloseSeq.enabled = false;
			OpenSeq.StartAnimation();
		
			OpenSeq.phases[0].collider.enabled = false;
			CloseSeq.phases[0].collider.enabled = true;
		}

		// The flags flip on every call, whether or not the animation above ran.
		isOpen = !isOpen;
		isClose = !isClose;
	}
	
	public void CloseProcess()
	{
		if (isOpen)
		{
			OpenSeq.enabled = false;
			CloseSeq.enabled = true;
			CloseSeq.StartAnimation();
		
			CloseSeq.phases[0].collider.enabled = false;
			OpenSeq.phases[0].collider.enabled = true;
		}

		isOpen = !isOpen;
		isClose = !isClose;
	}

}
