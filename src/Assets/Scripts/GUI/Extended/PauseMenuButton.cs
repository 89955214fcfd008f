/*
 * Opens the pause window from a prefab when the attached AButton is clicked, and shows or hides a
 * blocker object. Start stores the component in the static instance, hooks the click and hides the
 * blocker. EnableBlocker activates the blocker and then places every ControlsAnchor under it.
 */
using UnityEngine;

public class PauseMenuButton : MonoBehaviour
{
    public GameObject Blocker;

	public string NameOfWindow = "PauseMenuWindow";
	public string PrefabWay = "Prefabs/Interface/PauseMenuWindow";

    protected Window window;

    public static PauseMenuButton instance = null;
    void Start()
    {
        instance = this;     
        if (GetComponent<AButton>() != null)
            GetComponent<AButton>().OnButtonClicked += OnButtonClicked;
        DisableBlocker();
    }

    void OnButtonClicked(GameObject sender)
    {
        ShowPauseWindow();
    }

    void ShowPauseWindow()
    {
        StrategyVampiresWindowsMgrType.ShowWindowFromPrefab(NameOfWindow, PrefabWay, gameObject);
    }

    public void EnableBlocker()
    {
        Blocker.SetActive(true);

		// Anchors are collected only after SetActive(true), because GetComponentsInChildren
		// without arguments skips inactive children.
		ControlsAnchor[] anchors = Blocker.GetComponentsInChildren<ControlsAnchor>();
		
		for (int i = 0; i < anchors.Length; ++i)
		{
			anchors[i].Place();
		}
    }

    public void DisableBlocker()
    {
        Blocker.SetActive(false);
    }
}
