// ***********************************  XPROMO UPSELL SCREEN  *********************************** //

// Upsell screen described by an xml script of the upsell archive; destroys itself once closed.

using UnityEngine;

public class XpromoUpsellScreen : XpromoDemo
{
    public delegate void OnDestroyedDelegate();

    // called when the screen is gone
    public OnDestroyedDelegate OnDestroyed;

    // path to the xml script that defines the screen
    public string xmlPath = "upsell.xml";

    protected override void Init()
    {
        m_UI = xpromo.CreateUpsellScreenUI(xmlPath);
        if (m_UI == 0)
        {
            Destroy(this);
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        if (m_UI == 0)
            return;

        xpromo.RenderUI(m_UI);

        if (GetXPromoStateFromUI() == xpromo.STATE.Minimized)
        {
            xpromo.DestroyUI(m_UI);
            m_UI = 0;
            Destroy(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (OnDestroyed != null)
        {
            OnDestroyedDelegate handler = OnDestroyed;
            OnDestroyed = null;
            handler();
        }
    }
}
