using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class AHint : MonoBehaviour 
{
    public GameObject HintLens;
    public GameObject face;
    public GameObject Ellipse;
    public tk2dSlicedSprite Substrate;
    public Vector2 MaxSubstrateDimension = Vector2.zero;
    /// <summary>
    /// Share of the full profile that Init shows; 100 means the last sample.
    /// </summary>
    public int Percantage = 100;

    protected bool isProcess;
    protected bool isInit;

    public bool IsProcess
    {
        get { return isProcess; }
        set { isProcess = value; }
    }
    public bool IsInit
    {
        get { return isInit; }
        set { isInit = value; }
    }

    public abstract void CompeletedToUp();
    public abstract void CompeletedToDown();
    public abstract float GetUpTime();
    public abstract float GetDownTime();
    public abstract GameObject GetAHintObject();

    /// <summary>
    /// Captured in OnEnableInterface and restored when the up animation ends.
    /// </summary>
    protected static Vector3 EllipsePosition = Vector3.zero;

    public static AHint instance = null;

    public delegate bool GlobalHintDelegate();
    public static GlobalHintDelegate globalHintDelegate;

    /// <summary>
    /// Keyed by point count and shared by every subclass, so the first instance to compute a count
    /// fixes those samples from its own substrate size.
    /// </summary>
    protected static Dictionary<int, Dictionary<int, KeyValuePair<Vector3, Vector3>>> distributionBiblio = new Dictionary<int, Dictionary<int, KeyValuePair<Vector3, Vector3>>>();
    protected Dictionary<int, KeyValuePair<Vector3, Vector3>> currentDistribution;

    protected DeviceInput DevInput;
    public bool IsProcessMoveToHint = false;

    /// <summary>
    /// Adds a new DeviceInput on each Awake; its OnUp event is hooked in ConnectMouseEvent.
    /// </summary>
    public virtual void Awake()
    {
        DevInput = this.gameObject.AddComponent<DeviceInput>();
    }

    public virtual void OnEnableInterface()
    {
        instance = null;

        if (Ellipse != null)
        {
            EllipsePosition = Ellipse.transform.localPosition;           
        }

        instance = this;

        MainMenuGameMode.OnGameModeChanged += OnGameModeChanged;

        Init();
    }
    public virtual void OnDisableInterface()
    {
        MainMenuGameMode.OnGameModeChanged -= OnGameModeChanged;

        if (IsInit)
        {
            DisconnectMouseEvent();
        }
        IsInit = false;
    }

    /// <summary>
    /// Builds the one-second distribution and jumps to the index for Percantage. Example: 101
    /// points give 102 samples, so Percantage 50 gives index 101 * 50 / 100 = 50.
    /// </summary>
    public virtual void Init()
    {
        IsInit = true;

        currentDistribution = CalculationPoints(CalculateAmountOfPointFromTime(1f));

        int val = (currentDistribution.Count - 1) * Percantage / 100;
        SetPoint(val);
        ShowTextImmediately();
    }
    /// <summary>
    /// Samples a circle whose radius is half the substrate height at points + 1 heights dh * i;
    /// each scale is the circle's half-width at that height divided by R. Example: height 2 and
    /// points 2 give R 1, dh 1, and scales 0, 1, 0 at heights 0, 1, 2. Abs keeps the square root
    /// defined if rounding makes the difference slightly negative.
    /// </summary>
    public Dictionary<int, KeyValuePair<Vector3, Vector3>> CalculationPoints(int points)
    {
        if (!distributionBiblio.ContainsKey(points))
        {
            Dictionary<int, KeyValuePair<Vector3, Vector3>> res = new Dictionary<int, KeyValuePair<Vector3, Vector3>>();

            Vector2 fieldDimension = this.Substrate.GetBounds().size;

            float R = fieldDimension.y * 0.5f;
            float dh = fieldDimension.y / (float)(points);

            for (float i = 0; i < points + 1; ++i)
            {
                float x = Mathf.Sqrt(Mathf.Abs(R * R - (R - dh * i) * (R - dh * i)));

                float scale = x / R;
                Vector3 scaleVector = new Vector3(scale, scale, 1f);

                Vector3 position = new Vector3(0f, dh * i, 0f);

                res.Add((int)i, new KeyValuePair<Vector3, Vector3>(position, scaleVector));
            }

            distributionBiblio.Add(points, res);

            return res;
        }

        return distributionBiblio[points];
    }

    /// <summary>
    /// Tweens from the first sample to the last for the up time; the end index equals the point
    /// count, which is the highest key.
    /// </summary>
    public virtual void ToUp()
    {
        int from = 0;
        int to = CalculateAmountOfPointFromTime(GetUpTime());

        FromToUp(from, to, GetUpTime());
    }

    public virtual void ToDown()
    {
        int from = CalculateAmountOfPointFromTime(GetDownTime());
        int to = 0;

        FromToDown(from, to, GetDownTime());

        // Sets IsProcess on the shared static instance rather than on this object.
        instance.IsProcess = true;
    }

    /// <summary>
    /// About a hundred points per second plus one: 1 s gives 101, 0.5 s gives 51 and 2 s gives 201.
    /// </summary>
    public int CalculateAmountOfPointFromTime(float sec)
    {
        return (100 + (int)((sec - 1f) * 100f)) + 1;
    }

    public void FromToUp(int _from, int _to, float _time)
    {
        currentDistribution = CalculationPoints(CalculateAmountOfPointFromTime(GetUpTime()));

        FromTo(_from, _to, _time, "CompletedFromToUp");
    }
    public void FromToDown(int _from, int _to, float _time)
    {
        currentDistribution = CalculationPoints(CalculateAmountOfPointFromTime(GetDownTime()));

        FromTo(_from, _to, _time, "CompletedFromToDown");
    }
    /// <summary>
    /// iTween looks up ChangePoint and the completion method by name on this object, so those
    /// methods must keep these names.
    /// </summary>
    public void FromTo(int _from, int _to, float _time, string nameCompleteFunction)
    {
        Hashtable ht = iTween.Hash("from", _from, "to", _to, "time", _time, "onupdate", "ChangePoint", "easetype", iTween.EaseType.linear, "oncomplete", nameCompleteFunction);
        iTween.ValueTo(this.gameObject, ht);           
        IsProcess = true;
    }

    private void ChangePoint(int val)
    {
        SetPoint(val);
    }
    /// <summary>
    /// Clears IsProcess and puts the ellipse back at its recorded position before handing over to
    /// the subclass.
    /// </summary>
    private void CompletedFromToUp()
    {
        IsProcess = false;
        this.Ellipse.transform.localPosition = EllipsePosition;
        CompeletedToUp();
    }
    private void CompletedFromToDown()
    {
        CompeletedToDown();
    }

    /// <summary>
    /// Fades the face alpha out over a quarter second; the Immediately variants do the same with
    /// zero time.
    /// </summary>
    public void HideText()
    {
        if (face != null)
        {
            iTween.ColorTo(face, iTween.Hash("a", 0, "time", 0.25f));
        }        
    }
    public void ShowText()
    {
        if (face != null)
        {
            iTween.ColorTo(face, iTween.Hash("a", 1, "time", 0.25f));
        }
    }
    public void HideTextImmediately()
    {
        if (face != null)
        {
            iTween.ColorTo(face, iTween.Hash("a", 0, "time", 0f));
        }        
    }
    public void ShowTextImmediately()
    {
        if (face != null)
        {
            iTween.ColorTo(face, iTween.Hash("a", 1, "time", 0f));
        }        
    }

    public virtual void ConnectMouseEvent()
    {
        DevInput.OnUp += OnUp;
    }
    public virtual void DisconnectMouseEvent()
    {
        DevInput.OnUp -= OnUp;
    }

    public virtual void OnUp(GameObject go)
    {
    }

    /// <summary>
    /// Records through a global trigger that a hint was used.
    /// </summary>
    public virtual void LaunchHint()
    {
        GlobalsBridge.Instance.TriggerManager.SetTrigger("HintWasUsed", true);
    }

    /// <summary>
    /// Ignores indexes outside the current distribution. Otherwise it sets the substrate height to
    /// the same fraction of MaxSubstrateDimension.y as point is of the sample count, scales the
    /// bottom border by the sprite's bounds in texels, and rebuilds the sprite. It then scales the
    /// ellipse and moves its parent to the sample position, keeping z. Example: 102 samples, point
    /// 51 and a maximum of 200 give a height of 100.
    /// </summary>
    public virtual void SetPoint(int point)
    {
        if (currentDistribution.ContainsKey(point))
        {
            Vector3 val1 = currentDistribution[point].Key;
            float val2 = MaxSubstrateDimension.y * ((float)point / (float)currentDistribution.Count);

            this.Substrate.dimensions = new Vector2(MaxSubstrateDimension.x, val2);
            this.Substrate.borderBottom = val2 / (Substrate.GetCurrentSpriteDef().boundsData[1].y / Substrate.GetCurrentSpriteDef().texelSize.y);
            this.Substrate.Build();

            this.Ellipse.transform.localScale = currentDistribution[point].Value;
            this.Ellipse.transform.parent.transform.localPosition = new Vector3(val1.x, val1.y, this.Ellipse.transform.parent.transform.localPosition.z);
        }
    }

    protected virtual void OnGameModeChanged(HintSettings.TYPE_OF_GAME curMode) { }
}
