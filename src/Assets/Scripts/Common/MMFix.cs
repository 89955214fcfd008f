using UnityEngine;

/// <summary>
/// Start and Update are empty, so moveScene is only stored here and never read.
/// </summary>
[AddComponentMenu("Vampires/iPhoneCorrector")]
public class MMFix : MonoBehaviour {
	
	//	 Start is called just before any of the
	//	 Update methods is called the first time.
	public bool moveScene=false;
	void Start () {
	}
	
	//	 Update is called every frame, if the
	//	 MonoBehaviour is enabled.
	void Update () {
	}
}
