/*
 * A three-cup shell game. Pressing the play button shows the ball under a cup, hides it, and then
 * runs a chain of random swaps between pairs of cup slots along recorded paths, keeping track of
 * which slot hides the ball. When the swaps end, the ball is moved under that cup and the player
 * may pick one. Correct picks light a ball icon, and five of them end the game. The flags
 * isActive, isCupsMoving and isWaitingSelect decide which clicks are accepted. Deserialized
 * relights the icons from a saved win count.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class ThimblerigHandler : MGMainHandler, IDeserialized
{
    [DoNotSerialize]
    public ThimbleCup[] cups = new ThimbleCup[3];
    
    private tk2dSprite ball;
    private int moveCount;
    private int currMoveNum;

    /// <summary>
    /// index0 and index1 are the two slots of the current swap; indexWithBall is the slot whose cup
    /// hides the ball.
    /// </summary>
    private int index0, index1, indexWithBall;
    private float moveTime;
    private float moveDelay;
    private Vector3 deltaBallCupPos;
    /// <summary>
    /// pathes[i,0] and pathes[i,1] are the node lists for the first and second slot of pair i in
    /// cupsOnPath, filled in Start from the six scene paths.
    /// </summary>
    private Vector3[,][] pathes = new Vector3[3,2][];
    private GameObject[] ballIcons = new GameObject[5];
    [DoNotSerialize]
    public bool isActive;     // All cups can be not active while some action

    // count of wins, gets from save
    public int playerWinCount;
    /// <summary>
    /// Row i gives the two slots swapped when path row i is picked: row 0 swaps slots 0 and 1, row
    /// 1 swaps slots 1 and 2, row 2 swaps slots 0 and 2.
    /// </summary>
    private int[][] cupsOnPath = {new int[] {0, 1}, new int[] {1,2}, new int[] {0,2}};

    [DoNotSerialize]
    public bool isCupsMoving;
    [DoNotSerialize]
    public bool isWaitingSelect;

    private GameObject PlayButton;

    void Start()
    {
        cups[0] =  GameObject.Find("Cup1").GetComponent<ThimbleCup>();
        cups[1] =  GameObject.Find("Cup2").GetComponent<ThimbleCup>();
        cups[2] =  GameObject.Find("Cup3").GetComponent<ThimbleCup>();

        ballIcons[0] = GameObject.Find("BallIcon1");
        ballIcons[1] = GameObject.Find("BallIcon2");
        ballIcons[2] = GameObject.Find("BallIcon3");
        ballIcons[3] = GameObject.Find("BallIcon4");
        ballIcons[4] = GameObject.Find("BallIcon5");

        pathes[0,0] = GameObject.Find("Path11").GetComponent<iTweenPath>().nodes.ToArray();
        pathes[0,1] = GameObject.Find("Path12").GetComponent<iTweenPath>().nodes.ToArray();
        
        pathes[1,0] = GameObject.Find("Path21").GetComponent<iTweenPath>().nodes.ToArray();
        pathes[1,1] = GameObject.Find("Path22").GetComponent<iTweenPath>().nodes.ToArray();
        
        pathes[2,0] = GameObject.Find("Path31").GetComponent<iTweenPath>().nodes.ToArray();
        pathes[2,1] = GameObject.Find("Path32").GetComponent<iTweenPath>().nodes.ToArray();
        
        ball = GameObject.Find("Ball").GetComponent<tk2dSprite>();
        PlayButton = GameObject.Find("PlayButton");

        isActive = true;
        isCupsMoving = false;
        isWaitingSelect = false;

        // The shuffle gets longer as the player wins: a round makes moveCount + playerWinCount
        // swaps, so 12 at the start and 16 after four wins, each 0.35 s apart (moveTime +
        // moveDelay).
        moveCount = 12;
        moveTime = 0.3f;
        moveDelay = 0.05f;

        indexWithBall = 1;

        // The ball-to-cup offset is measured once from the scene layout; FinishMoveCups reapplies
        // it to place the ball under whichever cup ends in slot indexWithBall.
        deltaBallCupPos = ball.transform.position - cups[indexWithBall].transform.position;        
    }

    public void Deserialized()
    {
        // Lights one icon per saved win, so playerWinCount must already be loaded when this runs.
        for (int i=0; i<playerWinCount; i++)
        {
            ballIcons[i].GetComponent<tk2dSprite>().color = Color.white;
        }
    }

    public void OnPlayButtonClick()
    {
        // Ignores clicks while cups are shuffling or a pick is pending.
        if (isActive && !isCupsMoving && !isWaitingSelect)
        {
            isCupsMoving = true;
            SheduleMoveCups();
            
            Invoke("HidePlayButton", 0.5f); 
        }       
    }
    

    public void OnPlayerSelect(ThimbleCup sender)
    {
        if (isWaitingSelect)
        {
            isWaitingSelect = false;

            // Finds the clicked cup's slot by reference and compares that slot, not the cup, with
            // indexWithBall.
            for (int i=0; i<3; i++)
            {
                if (cups[i] != sender) continue;

                if (i == indexWithBall)
                {
                    // The icon at the current count is faded in before the count rises, so the
                    // first win lights ballIcons[0].
                    iTween.ColorTo(ballIcons[playerWinCount], iTween.Hash("a", 1f, "time", 1f));
                    playerWinCount++;

                    GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet","RightBallPosition");
                }
                else
                {
                    // On a miss, the cup with the ball is revealed one second later.
                    Invoke("ShowRightCup", 1.0f); 
                }

            }
            
            // Reaching five wins clears isActive, so OnPlayButtonClick refuses further rounds;
            // otherwise the play button returns after 2 s.
            if (playerWinCount >= 5)
            {
                isActive = false;
                if (playerWinCount >= 5) OnGameCompleted();
            }
            else Invoke("ShowPlayButton", 2.0f); 
        }
    }

    #region Movment
    private void SheduleMoveCups()
    {
        // If a cup was left open from the last round, all cups close first and the ball cup
        // reopens 0.5 s later. Either way the shuffle starts 2.5 s after this call.
        if (cups[0].isOpen || cups[1].isOpen || cups[2].isOpen)
        {
            for (int i=0; i<3; i++)
            {
                cups[i].StartClose();                
            }

            Invoke("SetBall", 0.5f); 
            cups[indexWithBall].Invoke("StartOpen", 0.5f);
            Invoke("StartMoveCups", 2.5f);            
        }
        else 
        {
            SetBall();                        
            cups[indexWithBall].StartOpen();
            Invoke("StartMoveCups", 2.5f);
        }
    }
    
    private void SetBall()
    {
        // The sprite name comes from the next win number; for example, with 2 wins it becomes
        // "ball3".
        ball.spriteId = ball.GetSpriteIdByName("ball" + (playerWinCount+1).ToString());
    }

    private void StartMoveCups()
    {
        currMoveNum = 0;

        // The ball is hidden during the shuffle and only repositioned in FinishMoveCups.
        ball.gameObject.SetActive(false);

        MoveCups();
    }

    private void MoveCups()
    {
        // With int bounds the maximum is excluded, so i is 0, 1 or 2.
        int i = UnityEngine.Random.Range(0, 3);

        index0 = cupsOnPath[i][0];
        index1 = cupsOnPath[i][1];
        
        iTween.MoveTo(cups[index0].gameObject, iTween.Hash("path", pathes[i,0], 
            "easetype", iTween.EaseType.easeInOutSine, "time", moveTime));
        iTween.MoveTo(cups[index1].gameObject, iTween.Hash("path", pathes[i,1], 
            "easetype", iTween.EaseType.easeInOutSine, "time", moveTime));                       
        
        // Swaps the array entries to match the tweened positions. Trace: row 2 swaps slots 0 and
        // 2, so a ball in slot 0 moves to slot 2, and a ball in slot 1 stays put.
        ThimbleCup temp = cups[index0];
        cups[index0] = cups[index1];
        cups[index1] = temp;

        if (indexWithBall == index0)
        {
            indexWithBall = index1;
        }
        else if (indexWithBall == index1)
        {
            indexWithBall = index0;
        }

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet","GlassMoving");
       
        currMoveNum++;
        // Exact equality ends the chain; currMoveNum is reset to 0 in StartMoveCups before the
        // first swap.
        if (currMoveNum == moveCount + playerWinCount)
        {
            // Waits for the last tween plus the delay before revealing the ball.
            Invoke("FinishMoveCups", moveTime + moveDelay);        
        }                            
        else Invoke("MoveCups", moveTime + moveDelay); 
    }

    private void FinishMoveCups()
    {        
        ball.transform.position = cups[indexWithBall].transform.position + deltaBallCupPos;

        ball.gameObject.SetActive(true);

        // Cup picks are accepted only from this point.
        isWaitingSelect = true;
        isCupsMoving = false;
    }

    #endregion

    public void CloseAllCups()
    {
        for (int i=0; i<3; i++)
        {
            if (cups[i].isOpen) cups[i].StartClose();
        }
    }
   
    #region Callbacks
    /// <summary>
    /// Closes the cup the player opened and opens the one that held the ball.
    /// </summary>
    private void ShowRightCup()
    {
        CloseAllCups();
        cups[indexWithBall].StartOpen();
    }

    private void ShowPlayButton()
    {
        // Grows the play button back to full size and fades it in; HidePlayButton does the reverse
        // in half the time.
        iTween.ScaleTo(PlayButton, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 1f));
        iTween.ColorTo(PlayButton, iTween.Hash("a", 1.0f, "time", 1f));
    }

    private void HidePlayButton()
    {
        iTween.ScaleTo(PlayButton, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f));
        iTween.ColorTo(PlayButton, iTween.Hash("a", 0.0f, "time", 0.5f));
    }
    #endregion
}
