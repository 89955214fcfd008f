/*
 * Follows the QuestBasis level way as soon as the object awakes.
 */
using UnityEngine;

public class QuestGame : MonoBehaviour
{
	void Awake ()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("QuestBasis");
	}
}
