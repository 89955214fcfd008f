// ***********************************  XPROMO DEMO CLASS  *********************************** //

// This is an example/ wrapper around the xpromo plugin to use with YOUR OWN SINGLETON classes.

using UnityEngine;

//may have to have this class extend from your own class
// where load/render/unload methods are overridden instead

public class XpromoDemo : MonoBehaviour
{
    public static bool BlockInput = false;
    public static bool Initialized;
    protected int m_UI;

    // XPromo3 - on start get UI, check for xpromoCompleted
    public virtual void Start()
    {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)//add which platforms this should work on
        {
            this.enabled = false;
            return; //this script should not work outside android or ios builds
        }

        if (!Initialized)
        {
#if UNITY_ANDROID
            // API18 changed OBB archive location
            if (Application.streamingAssetsPath.Contains("Android/obb"))
            {            
                xpromo.Initialize("com.norralia.toddandjessicastory.android.full", "assets/com.norralia.toddandjessicastory.android.full.zip", "assets/upsell.zip");
            }
            else
            {
                xpromo.Initialize("com.norralia.toddandjessicastory.android.full", "com.norralia.toddandjessicastory.android.full.zip", "upsell.zip");
            }

#else
            xpromo.Initialize("com.norralia.toddandjessicastory.apple.iphonefull", "com.norralia.toddandjessicastory.apple.iphonefull.zip", "upsell.zip");
#endif            
            Initialized = true;
        }
        Init();            
    }
    

    protected virtual void Init()
    {
    }

    public xpromo.STATE GetXPromoStateFromUI()
    {
        return xpromo.GetUIState(m_UI);
    }

    public virtual bool IsShow()
    {
        if (m_UI == 0)
            return false;

        return GetXPromoStateFromUI() == xpromo.STATE.Maximized;
    }

    public virtual void Maximize()
    {
        if (m_UI == 0)
            return;

        xpromo.SetUIState(m_UI, xpromo.STATE.Maximized);
    }

    public virtual void Minimize()
    {
        if (m_UI == 0)
            return;

        xpromo.SetUIState(m_UI, xpromo.STATE.Minimized);
    }

    public virtual void OnGUI()
    {
        // ONGUI - dont need to render anything

        if (m_UI != 0)
        {
            xpromo.STATE state = xpromo.GetUIState(m_UI);
            if (state == xpromo.STATE.Maximized)
            {
                BackButtonController.Instance.AddNode(this);
            }
            else if (state == xpromo.STATE.Minimized)
            {
                BackButtonController.Instance.RemoveNode(this);
            }
        }
    }

    // XPROMO Update
    // ---------------------------------------
    // You need this update method to pass your mouse 
    // coordinates to the xpromo UI, otherwise it cant
    // handle overlays and touch events.
    // ---------------------------------------
    protected void Update()
    {
        if (m_UI == 0)
            return;

        if (BlockInput)
            return;

        int mouseX = (int)Input.mousePosition.x;
        int mouseY = (int)(Screen.height - Input.mousePosition.y);

        xpromo.OnPointerMoved(m_UI, mouseX, mouseY);

        if (Input.GetMouseButtonDown(0))
        {
            xpromo.OnPointerPressed(m_UI, mouseX, mouseY);
        }

        if (Input.GetMouseButtonUp(0))
        {
            xpromo.OnPointerReleased(m_UI, mouseX, mouseY);
        }
    }

    // Destroy Instance
    // ---------------------------------------  
    // NOTE: for the purposes of this demo we will actually
    //       Destroy the xpromo Instance as we dont want to leave
    //       this game running idle and show the screen constantly
    // ---------------------------------------   
    protected virtual void OnDestroy()
    {
        if (m_UI != 0)
        {
            xpromo.DestroyUI(m_UI);
            m_UI = 0;
        }    
    }

    public static void Shutdown()
    {
        if (Initialized)
        {
            XpromoDemo[] xpromos = FindObjectsOfType<XpromoDemo>();
            foreach (var script in xpromos)
            {
                DestroyImmediate(script);
            }
            
            xpromo.Shutdown();
            Initialized = false;
        }
    }

    public static void Log(string text)
    {
        if (Initialized)
        {
            xpromo.Report(text + "\n");
        }
    }
}
