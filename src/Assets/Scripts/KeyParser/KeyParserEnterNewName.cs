/*
 * Edits a new player's name through the mobile touch-screen keyboard, mirroring the keyboard's
 * text into the glyph row built by KeyParser. Showing the window registers the parser and opens a
 * keyboard seeded with the localized default name. Each frame Update seeds the keyboard once it is
 * visible, then rebuilds the glyphs from the keyboard text whenever it differs from tempWord. When
 * the app is paused the keyboard is closed, and on resume a coroutine reopens it while Update
 * stands idle. In the editor the base KeyParser keyboard handling is used instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KeyParserEnterNewName : KeyParser 
{
	public Window window;
	public MainMenuEnterNewPlayer mainMenuEnterNewPlayerButton;
	public GameObject MainMenuChangePlayerOKButton;
	
	/// <summary>
	/// Set on pause when a keyboard existed, and read on resume to decide whether to reopen it.
	/// </summary>
	protected bool keyBoardIsVisible;
	/// <summary>
	/// While true, Update returns at once; it stays set from resume until WaitForWork has reopened
	/// the keyboard.
	/// </summary>
	protected bool boardSomeTimesIsNotWork;
	
	/// <summary>
	/// False means the keyboard's text has not yet been seeded from tempWord.
	/// </summary>
	protected bool keyBoardWasShown; 
	
	protected string Name_CreateNewPlayerName = string.Empty;
	/// <summary>
	/// Text last written to or accepted from the keyboard, which Update compares against to detect
	/// edits; before seeding it holds the text to seed.
	/// </summary>
	protected string tempWord = string.Empty;
	
	public static KeyParserEnterNewName instance = null;
	
	public TouchScreenKeyboard myKeyBoard;
	
	public override void Start()
	{
		base.Start();
		
		// Starts disabled and off the stack until OnShowWindow registers it.
		KeyParser.parsersController.RemoveParser(this);
		
		Name_CreateNewPlayerName = LocalizationStringMounter.GetRightName("MM_NewPlayer");
		instance = this;
		
		if(IsNativeInputVisible())
		{
			TouchScreenKeyboard.hideInput = false;
			HideCursor();
		}
		else
			TouchScreenKeyboard.hideInput = true;
	}
	
	//Create key
	public void CreateNewPlayer()
	{
		CreateNewPlayer(Name_CreateNewPlayerName);
	}
	
	//Create key
	public void CreateNewPlayer(string text)
	{
		RemoveWord();
		foreach(var sym in text)
			CreateKey(sym.ToString());
		
		// The shadow is set only when at least one glyph exists, that is, when there are two or
		// more stops.
		if(basicPoints.Count>1)
		{
			SetShadow();
		}
		
		if(myKeyBoard != null)
			myKeyBoard.text = ReturnString();
		
		ResizeWord();
	}
	
	public void SetShadow()
	{
			// The renderer is off while native input is visible. Its width is the first-to-last
			// stop distance plus 1, so stops at -12.5 and 7.5 give 21. Clearing the flag makes the
			// next edit replace the generated name through ReFocus.
			ShadowOfWord.renderer.enabled = IsNativeInputVisible()?false:true;
			tk2dSpritePositioner tk2dSPrites = ShadowOfWord.GetComponent<tk2dSpritePositioner>();
			focusControlFirstlyEnter = false;
			if(basicPoints.Count>0)
			{
				float length = Vector3.Distance(BasicPoints[0], BasicPoints[BasicPoints.Count-1]);
				ShadowOfWord.GetComponent<tk2dSpritePositioner>().UnitySize = new Vector2(length+1, tk2dSPrites.UnitySize.y);
			}
			else
			{
				ShadowOfWord.GetComponent<tk2dSpritePositioner>().UnitySize = new Vector2(0f, tk2dSPrites.UnitySize.y);
			}	
	}
	
	protected override void EnterProcess(string name)
	{
		MainMenuChoosePlayerController.instance.CreateNewNote(name);
		window.Hide();
	}
	
	protected override void KeyEnterProcess()
	{
		if(Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
			mainMenuEnterNewPlayerButton.OnUp(gameObject);
	}
	
	//CreateNewPlayer when window is appear - to animated result
	private void OnAnimatedWindowShowStarted()
	{
			CreateNewPlayer();
	}
	
	protected override void OnShowWindow()
	{
		base.OnShowWindow();
		// Registers on the stack, then opens the keyboard; the pause flags start cleared.
		OpenKeyboardFromNewPlayer();
		
		keyBoardIsVisible=false;
		boardSomeTimesIsNotWork=false;
	}
	
	protected override void OnHideWindow()
	{
		base.OnHideWindow();
		// Clears glyphs, closes the keyboard, and resets the seed text and all keyboard flags, so
		// the next showing starts fresh.
		RemoveWord();
        if (myKeyBoard != null)
        {
            myKeyBoard.active = false;
            myKeyBoard = null;
        }
		tempWord = Name_CreateNewPlayerName;
		
		keyBoardIsVisible=false;
        keyBoardWasShown = false;
        boardSomeTimesIsNotWork = false;
	}
	
	public virtual void OpenKeyboardFromNewPlayer()
	{
		// Reuses an open keyboard; Update seeds it with the default name on its first visible
		// frame.
		tempWord = Name_CreateNewPlayerName;
		if(myKeyBoard == null)
			myKeyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
		keyBoardWasShown = false;
	}
	
	public virtual void OpenKeyboardFromFocusBox()
	{
		// Any existing keyboard is closed and a new one opened with empty text; Update then seeds
		// it from tempWord, which here holds the current glyph string.
		string tempWord = IsNativeInputVisible()?ReturnString():Name_CreateNewPlayerName;
		this.tempWord = tempWord;
		
		if(myKeyBoard==null)			
			myKeyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
		else if(myKeyBoard != null)
		{
			myKeyBoard.active = false;
			myKeyBoard = null;
			myKeyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
		}
		keyBoardWasShown = false;
	}

	public virtual void OpenKeyboardFromFalseWindow()
	{
		string tempWord = IsNativeInputVisible()?ReturnString():Name_CreateNewPlayerName;
		this.tempWord = tempWord;
		
		if(myKeyBoard==null)			
			myKeyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
		keyBoardWasShown = false;
	}	
	
	public override void FocusBoxProcess(Vector2 position)
	{
			// Reopens the keyboard when none exists, when it is inactive, or when it is active and
			// the visible frame still covers the full display height.
			if(myKeyBoard==null ||(myKeyBoard!=null && !myKeyBoard.active) || (myKeyBoard!=null && myKeyBoard.active && IsKeyboardActive()))
				OpenKeyboardFromFocusBox();
				
			base.FocusBoxProcess(position);
	}
	
	
	
	private void OnApplicationPause(bool pause)
	{  
		// On pause the keyboard is dropped but remembered; on resume WaitForWork reopens it after
		// a delay.
		if(pause)
		{
			if(!ReferenceEquals(myKeyBoard,null))
				keyBoardIsVisible = true;
			
			if(!ReferenceEquals(myKeyBoard,null))
				myKeyBoard.active = false;
			
			myKeyBoard = null;
		}
		else
		{   
			if(keyBoardIsVisible)
			{   
				boardSomeTimesIsNotWork = true;
				StartCoroutine(WaitForWork());
			}
			keyBoardIsVisible = false;
		}
	}
	
	private IEnumerator WaitForWork()
	{
		// Waits a frame, 0.5 s, and another frame before reopening, then one frame more before
		// letting Update run again.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame();
		OpenKeyboardFromFocusBox();
		yield return new WaitForEndOfFrame();
		boardSomeTimesIsNotWork = false;
	}
	
	public override void Update()
	{
		// normal update method - block base
		if(Application.isEditor)
		{
			base.Update();
			return;
		}
		
		if(boardSomeTimesIsNotWork)
			return;

		// Once the keyboard has closed, its text is cleared and the seeding is re-armed for the
		// next time it shows.
		if(myKeyBoard!=null && !TouchScreenKeyboard.visible && !myKeyBoard.active)
		{
			myKeyBoard.text = string.Empty;
			keyBoardWasShown = false;
			return;
		}
		
		if(myKeyBoard!=null && TouchScreenKeyboard.visible && myKeyBoard.active && !keyBoardWasShown)
		{
			keyBoardWasShown = true;
			
            myKeyBoard.text = tempWord;
			// Emptying tempWord makes the next check see the seeded text as a change, so the
			// glyphs are rebuilt from it.
			tempWord = string.Empty;
			
		}
		
		if(myKeyBoard!=null && myKeyBoard.active && window.windowState == Window.State.Visible)
		{
			if(tempWord != myKeyBoard.text) // native symbols remove/create
			{
				// The whole row is rebuilt from the keyboard text; with a limit of 20, typing a
				// 21st character reverts the keyboard to the previous 20.
				if(IsNativeInputVisible())
				{
					// if native input max symbols
					if(myKeyBoard.text.Length > numberOfSymbols)
						myKeyBoard.text = tempWord;
					else
					{
						// if not
						tempWord = myKeyBoard.text;
						RemoveWord();
								
						foreach(var sym in tempWord)
						{
                            CreateKey(sym.ToString());
						}

						// Writes back the glyph string, so characters the font lacks (which
						// CreateKey skipped) vanish from the keyboard too.
						myKeyBoard.text = ReturnString();
						tempWord = myKeyBoard.text;
					}
				}
				else
				{
					string newSymbols = string.Empty;
					
					if(tempWord.Length<myKeyBoard.text.Length)
					{
						int leftoverLenghtSymbols = myKeyBoard.text.Length - tempWord.Length;
						newSymbols = myKeyBoard.text.Substring(myKeyBoard.text.Length - leftoverLenghtSymbols, leftoverLenghtSymbols);
						
						if(word.Count<numberOfSymbols)
						{
							foreach(var sym in newSymbols)
						    {
							   	CreateKey(sym.ToString());
						    }
						}
											
						myKeyBoard.text = ReturnString();
						tempWord = myKeyBoard.text;
					}
					else 
					{
						if(RemoveKeyFromBackspace())
						{
							myKeyBoard.text = ReturnString();
							tempWord = myKeyBoard.text;
						}
						else
							myKeyBoard.text = tempWord;
					}
				}
				
			}
			
			isLastPoint = ((basicPoints.Count-1)==currentPoint);
			
			
		}
		if(myKeyBoard!=null && myKeyBoard.done && !IsNativeInputVisible())
		{
			keyBoardWasShown = false;
			//enter event
			foreach (MainMenuEnterNewPlayer button in transform.root.GetComponentsInChildren<MainMenuEnterNewPlayer>())
			{
				if(button.gameObject.transform.parent.name == "OKButton")
				{
					if(!Input.GetKeyDown(KeyCode.Escape))
					   button.OnUp(gameObject);
					
					if(myKeyBoard!=null)
						myKeyBoard.active = false;
					myKeyBoard = null;
					break;
				}
			}
		}
	}
	
	public override void SimulateBackButton()
	{
		// Back goes to the base handler only while no keyboard is active.
		if(myKeyBoard==null ||(myKeyBoard!=null && !myKeyBoard.active))
			base.SimulateBackButton();
	}
	
	protected bool IsKeyboardActive()
	{
		// Through the Android Java bridge, compares the decor view's visible frame height with the
		// display height in pixels, and returns true when they are equal.
		using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				AndroidJavaObject driverView = currentActivity.Call<AndroidJavaObject>("getWindow")
					.Call<AndroidJavaObject>("getDecorView");
				
				AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect");
				driverView.Call("getWindowVisibleDisplayFrame", rect);
				int rHeight = rect.Call<int>("height");
				AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
				currentActivity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay")
					.Call("getMetrics", metrics);
				int dHeight = metrics.Get<int>("heightPixels");
				
				return rHeight == dHeight;
			}
		}
	}
	
	protected bool IsNativeInputVisible()
	{
		return true;
	}
}
