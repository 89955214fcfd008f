/*
 * Turns keyboard input into a row of tk2d text-mesh glyphs, with one child object per character
 * and a caret object that moves between glyph boundaries. Each frame Update handles Delete and
 * Backspace (holding either one repeats it after half a second), typed characters, the arrow, Home
 * and End keys, and an overridable Enter hook. Every insert or removal rebuilds the word list,
 * then ResizeWord recomputes glyph positions and the caret stops in basicPoints, and
 * SetCursorPosition moves the caret onto one stop. Parsers join the shared static
 * KeyParserController when their window shows and leave it when hidden or destroyed.
 * KeyCursorBlink toggles the caret's child renderer on a timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class KeyCursorBlink : MonoBehaviour
{
	private MeshRenderer meshRenderer;
	public float timeBlink = 1f;
	
	/// <summary>
	/// Start waits 0.5 s and startBlink waits timeBlink more, then each Blink flips the first child
	/// MeshRenderer found and schedules itself again, so the renderer alternates every timeBlink
	/// seconds.
	/// </summary>
	private void Start()
	{
		meshRenderer = gameObject.transform.GetComponentInChildren<MeshRenderer>();
		Invoke("startBlink", 0.5f);
	}
	
	private void startBlink()
	{
		Invoke("Blink", timeBlink);
	}
	
	private void Blink()
	{
		meshRenderer.enabled = !meshRenderer.enabled;
		Invoke("Blink",timeBlink);
	}
}

public class KeyParser : MonoBehaviour, ISimulateBackButton
{
	/// <summary>
	/// Caret index from 0 to word.Count; it is both the insertion index into word and the index
	/// into basicPoints.
	/// </summary>
	protected int currentPoint = 0;
	/// <summary>
	/// True when the caret sits on the final stop, after the last glyph; it is recomputed at the
	/// end of Update and read by CreateKey.
	/// </summary>
	protected bool isLastPoint = false;
	/// <summary>
	/// isKeyDown is set when Delete or Backspace removes a glyph, and keyDownRun is set by RunTimer
	/// 0.5 s later; with both set, every frame the key stays held removes one more glyph.
	/// </summary>
	protected bool isKeyDown = false;
	protected bool keyDownRun = false;
	
	public Camera myCamera;
	public GameObject focusControl;
	/// <summary>
	/// While false, the next edit goes through ReFocus and clears the whole word first;
	/// OnWindowWasShown resets it to false.
	/// </summary>
	[HideInInspector]
	public bool focusControlFirstlyEnter = false;
	
	public List<Vector3> BasicPoints
	{
		get{return basicPoints;}
	}
	
	public GameObject Cursor;
	public GameObject ShadowOfWord;
	public GameObject SimulateBackButtonObject;
	
	/// <summary>
	/// Matches tab, newline, carriage return, form feed, vertical tab, or backspace (\b inside
	/// brackets); a frame's inputString holding any of them is dropped whole.
	/// </summary>
	protected Regex RegexName = new Regex(@"[\t\n\r\f\v\b]");
	protected List<GameObject> word = new List<GameObject>();
	/// <summary>
	/// Caret stops: one before the first glyph plus one after each glyph, so three glyphs give four
	/// stops, and an empty word gives none.
	/// </summary>
	protected List<Vector3> basicPoints = new List<Vector3>();
	
	public int numberOfSymbols = 20;
			
	/// <summary>
	/// Shared by every parser as a stack in which only the top parser stays enabled.
	/// </summary>
	public static KeyParserController parsersController = new KeyParserController();
	
	public virtual void Start()
	{
        if (myCamera == null)
        {
            myCamera = Camera.main;
        }
	}
	
	public virtual void Update()
	{
		KeyDelAndBackSpaceProcess();
		KeyLeftRightHomeEndProcess();
		KeyEnterProcess();
		
		isLastPoint = ((basicPoints.Count-1)==currentPoint);
	}
	
	protected virtual void KeyDelAndBackSpaceProcess()
	{
		if(Input.GetKeyDown(KeyCode.Delete))
			RemoveKeyFromDelete();
		else if(Input.GetKeyDown(KeyCode.Backspace))
			RemoveKeyFromBackspace();
		else if(!isKeyDown && word.Count<numberOfSymbols && !RegexName.IsMatch(Input.inputString))
		{
            foreach (var sym in Input.inputString)
            {
                CreateKey(sym.ToString());
            }
		}
		
		if(isKeyDown && keyDownRun)
		{
			if(Input.GetKey(KeyCode.Delete))
			{
				if(word.Count>0 && currentPoint<word.Count)
					RemoveKey(word[currentPoint], 0);
			}
			else if(Input.GetKey(KeyCode.Backspace))
			{
				if(word.Count>0 && currentPoint>0){
				RemoveKey(word[currentPoint-1], -1);
				}
			}
		}
		
		// Releasing the key also cancels a pending RunTimer, so a tap shorter than 0.5 s never
		// starts the repeat.
		if(Input.GetKeyUp(KeyCode.Delete) || Input.GetKeyUp(KeyCode.Backspace))
		{
			isKeyDown = false;
			keyDownRun = false;
			CancelInvoke("RunTimer");
		}
	}
	
	protected virtual void KeyLeftRightHomeEndProcess()
	{
		if(Input.GetKeyDown(KeyCode.LeftArrow) && currentPoint>0)
			SetCursorPosition(currentPoint-1);
		if(Input.GetKeyDown(KeyCode.RightArrow) && currentPoint<word.Count)
			SetCursorPosition(currentPoint+1);
		if(Input.GetKeyDown(KeyCode.End))
			SetCursorPosition(word.Count);
		if(Input.GetKeyDown(KeyCode.Home))
			SetCursorPosition(0);
	}
	
	public virtual void FocusBoxProcess(Vector2 position)
	{
        focusControlFirstlyEnter = true;

        BoxCollider bc = focusControl.GetComponent<BoxCollider>();
		// Takes z from the collider centre, so Contains tests only the x and y of a point
		// converted from screen space.
		Vector3 point = new Vector3(position.x, position.y, bc.bounds.center.z);
		if(bc.bounds.Contains(point))
		{
			// Picks the nearest caret stop; stops 10000 units or farther away are never chosen,
			// and currentPoint then keeps its old value.
			float lengthStart = 10000f;
			for(int i=0; i<basicPoints.Count; i++)
			{
				float lengthTemp = Vector3.Distance(point, basicPoints[i]);
				if(lengthTemp<lengthStart)
				{
					lengthStart = lengthTemp;
					currentPoint = i;
				}
			}
			
			if(Cursor != null && basicPoints.Count>0)
			{
				SetCursorPosition(currentPoint);
				ShadowOfWord.renderer.enabled = false;
			}
		}		
	}
	
	/// <summary>
	/// The first edit after the window shows wipes the preset word and hides the shadow, so typing
	/// replaces the placeholder instead of appending to it.
	/// </summary>
	protected void ReFocus()
	{
		if(!focusControlFirstlyEnter)
		{
            focusControlFirstlyEnter = true;
            RemoveWord();
            ResizeWord();

            ShadowOfWord.renderer.enabled = false;
		}
	}
	
	protected virtual void KeyEnterProcess()
	{
	}
	
	protected virtual void EnterProcess(string name)
	{
	}
	
	private void RunTimer()
	{
		keyDownRun = true;
	}
	
	public bool IsEmptyString()
	{
		return word.Count==0;
	}
	
	public string ReturnString()
	{
		// Each glyph object is named after its character in CreateKey, so joining the names
		// rebuilds the text.
		string returnString = string.Empty;
		
		foreach(GameObject go in word)
			returnString += go.name;
		
		return returnString;
	}
	
	public void CreateKey(string name)
	{
		ReFocus();
		LocalizationStyleStringMounter lssm = Cursor.GetComponent<LocalizationStyleStringMounter>();

         // Nothing is inserted when the caret has no LocalizationStyleStringMounter or text mesh,
         // or when the font lacks the character (dictionary fonts by key, array fonts by character
         // code).
         if (lssm!=null && lssm.textMesh!=null)
          {
              if (lssm.textMesh.font.useDictionary)
  		      {
                  if (!lssm.textMesh.font.charDict.ContainsKey(name[0]))
            	      return;
              }
              else
              {
                  if (lssm.textMesh.font.chars.Length <= name[0])
                      return;
              }

			tk2dTextMesh textMesh = new GameObject().AddComponent<tk2dTextMesh>();
            textMesh.text = name;
            textMesh.font = lssm.textMesh.font;
            textMesh.anchor = TextAnchor.MiddleCenter;
            // Here camera is this component's own camera property.
            textMesh.viewCamera = camera;
            textMesh.name = name;

			textMesh.MakePixelPerfect();
			textMesh.Commit();
			textMesh.GetComponent<MeshRenderer>().enabled = true;
            // The glyph starts at the parser origin; ResizeWord sets its real place.
            textMesh.transform.parent = transform;
            textMesh.transform.localPosition = Vector3.zero;
			textMesh.transform.localScale = Vector3.one;
			
            GameObject go = textMesh.gameObject;
            
            // Splices the glyph in at the caret: with "ab" and currentPoint 1, inserting "x" gives
            // "axb".
            List<GameObject> wordTemp = new List<GameObject>();
            wordTemp.AddRange(word.GetRange(0, currentPoint));
            wordTemp.Add(go);
            
            wordTemp.AddRange(word.GetRange(currentPoint, word.Count - currentPoint));
            
             
            
            word = null;
            word = wordTemp;
			
			ResizeWord();

			// At the end, the caret jumps to the new last stop; otherwise it steps one right, so
			// "a|b" becomes "ax|b".
			if(word.Count==1)
				isLastPoint = true;						
			if(isLastPoint)
				SetCursorPosition(basicPoints.Count-1);
			else
				SetCursorPosition(currentPoint+1);
		}
	}

	public void SetCursorPosition (int position)
	{
		// Negative positions are ignored; callers keep the position at most word.Count. With no
		// stops, only currentPoint changes.
		if(position>=0)
		{
			currentPoint = position;
			if(basicPoints.Count>0)
				Cursor.transform.position = basicPoints[currentPoint];
		}
	}
	
	public void HideCursor()
	{
		Cursor.TransparentText();
	}
	
	/// <summary>
	/// Adds two half-glyph-wide box colliders under the glyph, shifted half its width left and
	/// right of its renderer centre.
	/// </summary>
	public void CreateSensitiveColliders(tk2dTextMesh textMesh)
	{
		MeshRenderer mr = textMesh.gameObject.GetComponent<MeshRenderer>();
		
		GameObject firstCollider = new GameObject("FirstCollider");
		firstCollider.AddComponent<BoxCollider>();
		firstCollider.transform.parent = textMesh.gameObject.transform;
		firstCollider.GetComponent<BoxCollider>().size = new Vector3(mr.bounds.size.x/2, mr.bounds.size.y, 0);			
		firstCollider.transform.position = mr.bounds.center;
		firstCollider.transform.Translate(new Vector3(-mr.bounds.size.x/2,0,0));			
		
		GameObject secondCollider = new GameObject("SecondCollider");
		secondCollider.AddComponent<BoxCollider>();
		secondCollider.transform.parent = textMesh.gameObject.transform;
		secondCollider.GetComponent<BoxCollider>().size = new Vector3(mr.bounds.size.x/2, mr.bounds.size.y, 0);			
		secondCollider.transform.position = mr.bounds.center;
		secondCollider.transform.Translate(new Vector3(mr.bounds.size.x/2,0,0));			
	}
	
	/// <summary>
	/// i is the caret shift after removal: 0 for Delete (the glyph after the caret), -1 for
	/// Backspace (the glyph before it).
	/// </summary>
	public void RemoveKey (GameObject Go, int i)
	{
		word.Remove(Go);
		Destroy(Go);
		ResizeWord();
		SetCursorPosition(currentPoint+i);
	}
	
	public void RemoveWord ()
	{
		// Moves the caret to the end, then removes glyphs from back to front, each moving the
		// caret one left, so it finishes at 0.
		SetCursorPosition(word.Count);
		for (int i=(word.Count-1); i >= 0; i--)
		{
			RemoveKey(word[i],-1);
		}
	}
	
	public virtual bool RemoveKeyFromDelete ()
	{
		ReFocus();
		if(word.Count>0 && currentPoint<word.Count)
		{
			RemoveKey(word[currentPoint], 0);
			isKeyDown = true;
			// Removes one glyph at once, then arms the repeat timer that KeyDelAndBackSpaceProcess
			// uses while the key is held.
			Invoke("RunTimer", 0.5f);
			return true;
		}
		return false;
	}
	
	public virtual bool RemoveKeyFromBackspace ()
	{
		ReFocus();
		if(word.Count>0 && currentPoint>0)
		{
			RemoveKey(word[currentPoint-1], -1);
			isKeyDown = true;
			Invoke("RunTimer", 0.5f);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Lays glyphs out left to right, then centres the row. Example: two glyphs with advance 10 and
	/// scale 1 give glyph x at 0 and 10, stops at -5, 5, 15 and final jumpX 15, so the shift of
	/// -7.5 yields glyphs at -7.5 and 2.5 and stops at -12.5, -2.5 and 7.5.
	/// </summary>
	public void ResizeWord ()
	{
		basicPoints.Clear(); 
		basicPoints.TrimExcess();
                
        float jumpX = 0;
        float posX = 0;

        for (int i = 0; i < word.Count; i++)
        {
        	GameObject symbol = word[i];
        	tk2dTextMesh textMesh = symbol.GetComponent<tk2dTextMesh>();
            if (textMesh.text.Length > 0)
        	{
        		// Uses the same dictionary or array lookup that CreateKey checked before creating
        		// the glyph.
        		tk2dFontChar dataChar = textMesh.font.useDictionary?textMesh.font.charDict[textMesh.text[0]] : textMesh.font.chars[textMesh.text[0]];
				
				// Half an advance is added before every glyph except the first and after each one,
				// so neighbouring centres are spaced by the mean of their advances.
				if(i != 0)
				{	
					jumpX += dataChar.advance*textMesh.scale.x/2;
				}
				
				
				symbol.transform.position = new Vector3(jumpX, symbol.transform.position.y, symbol.transform.position.z);
				
				// The first stop sits half the first glyph's advance left of its centre; each
				// later stop adds one full advance.
				if(i == 0)
				{	
					posX -= dataChar.advance*textMesh.scale.x/2;
					
					basicPoints.Add(new Vector3(posX, symbol.transform.position.y, symbol.transform.position.z));
				}
				
				jumpX += dataChar.advance*textMesh.scale.x/2;
				posX += dataChar.advance*textMesh.scale.x;
				basicPoints.Add(new Vector3(posX, symbol.transform.position.y, symbol.transform.position.z));
        	}
        }
		
		float offSetZeroPoint = -jumpX/2;
		
		foreach(GameObject go in word)

			go.transform.Translate(new Vector3(offSetZeroPoint,0,0));
		
		for(int i =0; i<basicPoints.Count; i++)
			basicPoints[i] += new Vector3(offSetZeroPoint,0,0);
	}

	protected virtual void OnShowWindow()
	{	
		// Pushes this parser on top of the shared stack, which disables the previous top.
		parsersController.AddParser(this);
	}

	protected virtual void OnWindowWasShown()
	{
		focusControlFirstlyEnter = false;
	}

	protected virtual void OnHideWindow()
	{
		parsersController.RemoveParser(this);
	}
	
	private void OnDestroy()
	{	
		parsersController.RemoveParser(this);
	}
	
	public virtual void SimulateBackButton()
	{
		// The back press only reaches the back button object while its collider is enabled.
		if(SimulateBackButtonObject.collider.enabled)
		{
			SimulateBackButtonObject.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);			
		}
	}
}
