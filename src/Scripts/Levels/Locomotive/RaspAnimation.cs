/*
 * Swaps an uncompleted tool sprite for a completed one inside a window once the item is applied.
 * StartAnimation deactivates the window and cross-fades the two sprites over the length of the
 * attached animation clip. It also removes the window's item from the inventory panel and
 * preprocesses the completed item, and starts a sound one second later. AquireItem destroys that
 * sound if it still exists and then finishes the completed item.
 */
using UnityEngine;

public class RaspAnimation : MonoBehaviour 
{
	public tk2dSprite uncompleted;
	public tk2dSprite completed;
	private SoundObject snd;

	void Start () 
	{
		completed.collider.enabled = false;
	}

	/// <summary>
	/// The quick replica appears half a second after the window shows.
	/// </summary>
	void OnShowWindow()
	{
		Invoke("ShowTodDialog", 0.5f);
	}

	void ShowTodDialog()
	{
		QuickReplicaController.ShowQuickReplica("InventorySaw");
	}

	void StartAnimation()
	{
		transform.root.GetComponent<Window>().DeactivateWindow();
		iTween.ColorTo(uncompleted.gameObject, iTween.Hash("a", 0, "time",animation.clip.length, "easetype", iTween.EaseType.linear, "includechildren", false));
		iTween.ColorTo(completed.gameObject, iTween.Hash("a", 1, "time", animation.clip.length, "easetype", iTween.EaseType.linear));
		InventoryPanel.Instance.Slider.IsBlocked = true;
		InventoryPanel.Instance.RemoveFromPanel(transform.root.name);
		InventoryPanel.Instance.UseCurrentObject();
		completed.GetComponent<InventoryToPanelObject>().PreProcess();
		Invoke("PlaySound", 1f);
	}

	void PlaySound()
	{
		snd = GameData.GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("OutDoors", "HacksawSharpening");
	}

	void AquireItem()
	{
		if(snd != null && snd.gameObject != null)
		{
			Destroy(snd.gameObject);
		}
		completed.GetComponent<InventoryToPanelObject>().Process();
	}
}
