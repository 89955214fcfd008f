using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DeviceInput))]
public class LocalizationStringMounterToCredits : LocalizationStringMounter
{
#region Public fields

    // Tag in localization.xml to select string for Title
    public string TagTitle = "Cr_Title";

    // Tag in localization.xml to select string for Name
    public string TagName = "Cr_Name";

    // Tag in localization.xml to select string for Empty string
    public string TagEmptyString = "Cr_EmptyString";

    public GameObject VisObjectContainer;

    // Logo - GameObject with creator`s  logo
    public GameObject Logo;

    // Camera in which objects will be instantiated
    public Camera viewCamera;

#endregion

    // Localization manager for querying strings
    private LocalizationManager LM;

    // Var for all Visible objects, which we must instantiate
    private List<LSMTChelper> VisibleObjects = new List<LSMTChelper>();

    // Current shift by Y, for placement
    private float currentShiftY;

    // First position of Sprint Text (to return later)
    private Vector3 firstPosition = Vector3.zero;

    public DeviceInput deviceInput;
    private bool paused;

    // Last mouse Y position while dragging
    private float lastDistanceY = 0;

    public void Awake()
    {
        // Assign needed events
        deviceInput.OnDown += OnDown;
        deviceInput.OnDrag += OnDrag;
        deviceInput.OnExit += OnExit;
        deviceInput.OnUp += OnUp;
        deviceInput.OnUpOutside += OnUpOutside;
    }

    public override void Init()
    {
        // Get LocalizationManager from GlobalsBridge
        LM = GlobalsBridge.Instance.LocalizationManager;

        // Select LocalizationString from LocalizationManager to make array
        LocalizedString lString = LM.CurLocalization.GetItem(LocalizationString) as LocalizedString;
        LocalizedString lStringTitles = LM.CurLocalization.GetItem("Cr_Title") as LocalizedString;
        LocalizedString lStringNames = LM.CurLocalization.GetItem("Cr_Name") as LocalizedString;
        LocalizedString lStringEmpty = LM.CurLocalization.GetItem("Cr_EmptyString") as LocalizedString;
        LocalizedString lStringSpecial = LM.CurLocalization.GetItem("Cr_SpecialString") as LocalizedString;

        // Make string element more pretty and understandable
        string txt = lString.text.Trim();

        // Make array of strings
        string[] wordsOfText = txt.Split(new string[] { "\n", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < wordsOfText.Length; i++)
        {
            wordsOfText[i] = wordsOfText[i].ToString().Trim();
        }

        // add logo first
        VisibleObjects.Add(new LSMTChelper(null, Logo, null));

        // Cycle for text strings
        for (int i = 0; i < wordsOfText.Length; i++)
        {
            string currentString = wordsOfText[i];
            LSMTChelper currentHelper = new LSMTChelper(null, null, null);

            if (currentString.IndexOf("Title") >= 0)
            {
                int index1 = currentString.IndexOf("[Title]") + "[Title]".Length;
                int index2 = currentString.LastIndexOf("[Title]");

                string result = currentString.Substring(index1, index2 - index1);

                tk2dTextMesh myTextTitle = CreateTextFromLocalization(result, lStringTitles.styleID); // Second parameter - font tag in localization.xml

                myTextTitle.gameObject.transform.parent = transform;
				myTextTitle.gameObject.transform.localPosition = Vector3.zero;
				
				myTextTitle.anchor = TextAnchor.MiddleRight;
                myTextTitle.color = new Color(239f / 255f, 228f / 255f, 176f / 255f);
                myTextTitle.viewCamera = viewCamera;
                currentHelper.Left = myTextTitle.gameObject;
            }
            if (currentString.IndexOf("Name") >= 0)
            {
                int index1 = currentString.IndexOf("[Name]") + "[Name]".Length;
                int index2 = currentString.LastIndexOf("[Name]");

                string result = currentString.Substring(index1, index2 - index1);
                tk2dTextMesh myTextName = CreateTextFromLocalization(result, lStringNames.styleID); // Second parameter - font tag in localization.xml

                myTextName.gameObject.transform.parent = transform;
                myTextName.gameObject.transform.localPosition = Vector3.zero;

				myTextName.anchor = TextAnchor.MiddleLeft;
                myTextName.viewCamera = viewCamera;
                currentHelper.Right = myTextName.gameObject;
            }

            if (currentString.IndexOf("EmptyString") >= 0)
            {
                tk2dTextMesh myTextName = CreateTextFromLocalization(" ", lStringEmpty.styleID); // Second parameter - font tag in localization.xml

                myTextName.gameObject.transform.parent = transform;
                myTextName.gameObject.transform.localPosition = Vector3.zero;
				
				myTextName.anchor = TextAnchor.MiddleCenter;
                myTextName.viewCamera = viewCamera;
                currentHelper.Center = myTextName.gameObject;
            }

            if (currentString.IndexOf("SpecialString") >= 0)
            {
                int index1 = currentString.IndexOf("[SpecialString]") + "[SpecialString]".Length;
                int index2 = currentString.LastIndexOf("[SpecialString]");

                string result = currentString.Substring(index1, index2 - index1);

                tk2dTextMesh myTextTitle = CreateTextFromLocalization(result, lStringSpecial.styleID); // Second parameter - font tag in localization.xml

                myTextTitle.gameObject.transform.parent = transform;
				myTextTitle.gameObject.transform.localPosition = Vector3.zero;
				
				myTextTitle.anchor = TextAnchor.MiddleCenter;
                myTextTitle.color = new Color(239f / 255f, 228f / 255f, 176f / 255f);
                myTextTitle.viewCamera = viewCamera;
                currentHelper.Center = myTextTitle.gameObject;
            }


            if (currentHelper.Left != null || currentHelper.Right != null || currentHelper.Center != null)
                VisibleObjects.Add(currentHelper);
        
        }
    }

    /// <summary>
    /// Runs the move.
    /// </summary>
    private void RunMove()
    {
        float futherWeb = firstPosition.y + (-currentShiftY) * 2 - 100;
        float procent = 1f;
        if (paused == true)
        {
            procent = 1 - transform.position.y / futherWeb;
            if (procent <= 0)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, firstPosition.y, transform.localPosition.z);
                procent = 1;
            }
            if (procent >= 1)
                procent = 1;
            paused = false;
        }

        iTween.MoveTo(gameObject, iTween.Hash("y", futherWeb, "time", procent * ((VisibleObjects.Count - 1) * 2), "islocal", true, "easetype", (object)iTween.EaseType.linear, "oncomplete", (object)"OnMoveCompleted"));
        
    }

    /// <summary>
    /// Raises the window complete event.
    /// </summary>
    private void OnMoveCompleted()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, firstPosition.y, transform.localPosition.z);
        RunMove();
    }

    /// <summary>
    /// Stops the move.
    /// </summary>
    private void StopMove()
    {
        iTween.Stop(gameObject);
    }
   
    /// <summary>
    /// Pauses the move.
    /// </summary>
    private void PauseMove()
    {
        StopMove();
        paused = true;
    }

    public override void Start()
    {
        // It's maded for comptability with scroll and other mounters
        Init();

        // Make Pixel Perfect, and place them
        MakePixelPerfectAndCommit();
        MakePlace();

        firstPosition = transform.localPosition;
    }

    /// <summary>
    /// Makes the pixel perfect and commit.
    /// </summary>
    private void MakePixelPerfectAndCommit()
    {
        if (VisibleObjects.Count > 0)
        {
            foreach (LSMTChelper item in VisibleObjects)
            {
                if (item.Left != null)
                {
                    tk2dTextMesh myText = item.Left.GetComponent<tk2dTextMesh>();
                    if (myText)
                    {
                        myText.Commit();
                        myText.MakePixelPerfect();
                    }
                }
                if (item.Center != null)
                {
                    tk2dTextMesh myText = item.Center.GetComponent<tk2dTextMesh>();
                    if (myText)
                    {
                        myText.Commit();
                        myText.MakePixelPerfect();
                    }
                }
                if (item.Right != null)
                {
                    tk2dTextMesh myText = item.Right.GetComponent<tk2dTextMesh>();
                    if (myText)
                    {
                        myText.Commit();
                        myText.MakePixelPerfect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the press event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnDown(GameObject go)
    {
        // Set pause
        lastDistanceY = Input.mousePosition.y;
        PauseMove();
    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnDrag(GameObject go)
    {
        if (lastDistanceY == 0)
        {
            lastDistanceY = Input.mousePosition.y;
            return;
        }

        float deltaDistanceY = (lastDistanceY - Input.mousePosition.y) / Platformer.CurRetinaScale;
        lastDistanceY = Input.mousePosition.y;
        
        if (Logo.transform.position.y - deltaDistanceY > ((deviceInput.GetComponent<BoxCollider>() as Collider).bounds.min.y))
        {
            // Make it more independent to windows resolution
            Vector3 shiftFromDevice = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, 0, deltaDistanceY, 1f);

            gameObject.transform.position -= new Vector3(0, shiftFromDevice.y, 0);
        }
        else
        {
            float shift = ((deviceInput.GetComponent<BoxCollider>() as Collider).bounds.min.y - Logo.transform.position.y);
            Vector3 shiftFromDevice = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, 0, -shift, 1f);

            // Make it more independent to windows resolution
            gameObject.transform.position -= new Vector3(0, shiftFromDevice.y, 0);

        }
    }

    /// <summary>
    /// Raises the exit event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnExit(GameObject go)
    {
        // Will be start scrolling again, only if the object is paused
        lastDistanceY = 0;
        if (paused)
            RunMove();
    }

    /// <summary>
    /// Raises the null up event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnUp(GameObject go)
    {
        // Will be start scrolling again, only if the object is paused
        lastDistanceY = 0;
        if (paused)
            RunMove();
    }

    /// <summary>
    /// Raises the up outside event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnUpOutside(GameObject go)
    {
        // Will be start scrolling again, only if the object is paused
        lastDistanceY = 0;
        if (paused)
            RunMove();
    }


    // This function make place for all texts
    private void MakePlace()
    {
        for (int i = 0; i < VisibleObjects.Count; i++)
        {
            LSMTChelper helper = VisibleObjects[i];

            // Variables defines which object have biggest Y shift
            float ShiftY = 0;

            if (helper.Left != null)
            {
                ShiftY = Mathf.Abs(GetHeigth(helper.Left));
            }

            if (helper.Center != null)
            {
                float tempShiftY = Mathf.Abs(GetHeigth(helper.Center));
                ShiftY = tempShiftY > ShiftY ? tempShiftY : ShiftY;
            }

            if (helper.Right != null)
            {
                float tempShiftY = Math.Abs(GetHeigth(helper.Right));
                ShiftY = tempShiftY > ShiftY ? tempShiftY : ShiftY;
            }

            //Transformate position(shift) of elements
            if (helper.Left != null)
            {
                helper.Left.transform.Translate(new Vector3(-5, currentShiftY, 0));
                if (helper.Left.Text() != null)
                    helper.Left.Text().MakePixelPerfect();
            }
            if (helper.Center != null)
            {
                helper.Center.transform.Translate(new Vector3(0, currentShiftY, 0));
                if (helper.Center.Text() != null)
                    helper.Center.Text().MakePixelPerfect();
            }
            if (helper.Right != null)
            {
                helper.Right.transform.Translate(new Vector3(5, currentShiftY, 0));
                if (helper.Right.Text() != null)
                    helper.Right.Text().MakePixelPerfect();
            }

            currentShiftY -= ShiftY;
        }
        

    }

    /// <summary>
    /// Gets the heigth of  text
    /// </summary>
    /// <returns>The heigth.</returns>
    /// <param name="go">Text</param>
    private float GetHeigth(GameObject go)
    {
        tk2dTextMesh textMesh = go.GetComponent<tk2dTextMesh>();
        if (textMesh != null)
        {
            return textMesh.GetMeshDimensionsForString(textMesh.text).y;
        }

        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            return sprite.GetBounds().size.y;
        }
        return 0;
    }

    /// <summary>
    /// Creates the text from localization.
    /// </summary>
    /// <returns> tk2dTextMesh.</returns>
    /// <param name="text"> text.</param>
    /// <param name="fontItem">Localized Object Name</param>
    private tk2dTextMesh CreateTextFromLocalization(string text, string fontItem)
    {
        tk2dTextMesh myText = null;

        if (LM.CurLocalization != null)
        {
            Localizedtk2dStyle lstyle = LM.CurLocalization.GetItem(fontItem) as Localizedtk2dStyle;
            if (lstyle != null)
            {
                GameObject go = lstyle.InstanciateFont("Text");
                myText = go.GetComponent<tk2dTextMesh>() as tk2dTextMesh;
                myText.text = text;
                myText.viewCamera = viewCamera;
                myText.maxChars = text.Length + 1;
            }
            else
            {
                Debug.LogWarning(" Please, instantiate a font : " + fontItem);
            }
        }

        return myText;
    }

    /// <summary>
    /// Raises the show window event.
    /// </summary>
    private void OnShowWindow()
    {
        transform.localPosition = firstPosition;
        RunMove();
    }

    /// <summary>
    /// Raises the hide window event.
    /// </summary>
    private void OnHideWindow()
    {
        iTween itweenHelper = GetComponent<iTween>();
        Destroy(itweenHelper);
        StopMove();
        transform.localPosition = firstPosition;
    }

    protected class LSMTChelper
    {
        public GameObject Left;
        public GameObject Center;
        public GameObject Right;

        public LSMTChelper(GameObject left, GameObject center, GameObject right)
        {
            Left = left;
            Center = center;
            Right = right;
        }
    }
}
