/*
 * Shows a spider nest only while its bit nestId is set in the saved nest mask. Releasing a touch
 * on the nest clears that bit, so the nest stays gone on later loads, and DarkForestLevel treats a
 * zero mask on its entry step as every nest being cleared.
 */
using UnityEngine;

public class SpiderNest : MonoBehaviour
{
	public int nestId = 0;
	
	void Awake()
	{
		gameObject.SetActive(isNestActive());
	}
	
	// Use this for initialization
	void Start ()
	{	
		GetComponent<DeviceInput>().OnUp += OnUp;
	}
	
	void OnUp(GameObject sender)
	{
		SetNestActive(false);
	}
	
	private bool isNestActive()
	{
		// For nestId 7 this tests bit 128.
		return (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestNestsData & (1 << nestId)) != 0;
	}
	
	private void SetNestActive(bool isActive)
	{
		if (isActive) {
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestNestsData |= (1 << nestId);
		} else {
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestNestsData &= ~(1 << nestId);
		}
	}
}
