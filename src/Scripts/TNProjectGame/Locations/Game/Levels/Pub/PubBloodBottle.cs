/*
 * Opens the blood ampoule in the pub. A press on the ampoule's inventory input fades the ampoule
 * in, fades this object and the barman's ampoule view out, and sets the global Pub_AmpulaIsOpened
 * trigger. OnAnimatedWindowHideStarted reaches the same state: it first calls WhiteSprite and
 * TransparentSprite, then fades the ampoule back in 0.1 s later.
 */
using UnityEngine;

public class PubBloodBottle : MonoBehaviour
{
	public GameObject BloodAmpula;

	public GameObject BarmanVeiwBloodAmpule;

	private TriggerManager TM;

	private void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		BloodAmpula.GetComponent<InventoryToPanelObject>().DevInput.OnDown += PubBloodBottleOnDown;
	}

	private void PubBloodBottleOnDown(GameObject go)
	{
		BloodAmpula.GetComponent<InventoryToPanelObject>().isRemoveWindow = true;
		Process();
	}

	private void Process()
	{
		iTween.ColorTo(BloodAmpula, iTween.Hash("a", 1, "time", 0.25f, "includechildren", false));
		iTween.ColorTo(BarmanVeiwBloodAmpule, iTween.Hash("a", 0, "time", 0.25f, "includechildren", false));
		iTween.ColorTo(base.gameObject, iTween.Hash("a", 0, "time", 0.25f, "includechildren", false));
		TM.SetTriggerTrue("Pub_AmpulaIsOpened");
	}

	private void OnAnimatedWindowHideStarted()
	{
		BloodAmpula.WhiteSprite();
		BarmanVeiwBloodAmpule.TransparentSprite();
		iTween.ColorTo(base.gameObject, iTween.Hash("a", 0, "time", 0.25f, "includechildren", false));
		TM.SetTriggerTrue("Pub_AmpulaIsOpened");
		Invoke("ColorToWhite", 0.1f);
	}

	private void ColorToWhite()
	{
		iTween.ColorTo(BloodAmpula, iTween.Hash("a", 1, "time", 0.25f, "includechildren", false));
	}
}
