// ***********************************  XPROMO MORE GAMES  *********************************** //

// "More games" button: the more-games screen stays minimized until the button is clicked.

using UnityEngine;

public class XpromoMoreGames : XpromoDemo
{
    private AButton button;

    protected override void Init()
    {
        m_UI = xpromo.CreateMoreGamesUI();

        button = GetComponent<AButton>();
        if (button != null)
        {
            button.OnButtonClicked += OnButtonClicked;
        }
    }

    private void OnButtonClicked(GameObject sender)
    {
        Maximize();
    }

    public override void OnGUI()
    {
        base.OnGUI();

        if (m_UI != 0)
        {
            xpromo.RenderUI(m_UI);
        }
    }

    protected override void OnDestroy()
    {
        if (button != null)
        {
            button.OnButtonClicked -= OnButtonClicked;
        }
        base.OnDestroy();
    }
}
