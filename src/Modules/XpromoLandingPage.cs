// ***********************************  XPROMO LANDING PAGE  *********************************** //

// Interstitial landing page shown when the game comes back after a long pause.

using UnityEngine;

public class XpromoLandingPage : XpromoDemo
{
    // show the activity view (progress circle) while the landing page is up
    public bool showActivity = true;

    private bool activityShown = false;

    protected override void Init()
    {
        if (showActivity)
        {
            GlobalsBridge.ShowActivityView(true, false);
            activityShown = true;
        }

        m_UI = xpromo.CreateLandingPageUI();
        if (m_UI == 0)
        {
            Close();
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        if (m_UI == 0)
            return;

        xpromo.RenderUI(m_UI);

        // the user closed the page - it is not needed anymore
        if (GetXPromoStateFromUI() == xpromo.STATE.Minimized)
        {
            Close();
        }
    }

    private void Close()
    {
        if (m_UI != 0)
        {
            xpromo.DestroyUI(m_UI);
            m_UI = 0;
        }
        HideActivity();
        Destroy(this);
    }

    private void HideActivity()
    {
        if (activityShown)
        {
            GlobalsBridge.HideActivityView(true, false);
            activityShown = false;
        }
    }

    protected override void OnDestroy()
    {
        HideActivity();
        base.OnDestroy();
    }
}
