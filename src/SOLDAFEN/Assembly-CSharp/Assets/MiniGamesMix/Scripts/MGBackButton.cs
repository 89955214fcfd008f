/*
 * Builds a backward mini-game from the scene's PassControlBack object when the interface is in
 * MiniGame state, then hands it to a button that has a ControlMiniGameObject. OnEnableInterface
 * runs after a level loads and copies the LevelBackward MiniGame's mix and actions onto a hidden
 * intermediate object, then removes PassControlBack. When at least two buttons exist, Start on a
 * button moves that data onto its own MiniGame and destroys the intermediate. Level ending clears
 * initialized so the next level can build again.
 */
using UnityEngine;

public class MGBackButton : MonoBehaviour {

	public static MGBackButton Instance = null;

	protected MiniGame myMG;
	protected GameObject intermediateObject;
	private bool initialized;

	void Awake(){
		// The last instance to wake becomes Instance.
		Instance = this;

		LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoaded;
		LevelsManager.OnLevelEnding += OnLevelEnding;
	}

	void OnLevelLoaded(){
		OnEnableInterface ();
	}

	void OnLevelEnding(){
		initialized = false;
	}

	void OnDestroy(){
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoaded;
		LevelsManager.OnLevelEnding -= OnLevelEnding;
	}


	void OnEnableInterface()
	{
		if(GameInterfaceManager.CurrentState != GameInterfaceManager.InterfaceState.MiniGame)
			return;
		
		if(initialized)return;
		
		GameObject PassControlBack = GameObject.Find("PassControlBack");
		
		if (PassControlBack != null) {
			this.intermediateObject = new GameObject("MGBackButtonIntermediate");
			MiniGame newMG = this.intermediateObject.AddComponent<MiniGame>();
			ObjectPassType type = PassControlBack.GetComponentInChildren<ObjectPassType>();
			
			if(type.Type == ObjectPassType.PassType.LevelBackward)
			{
				// The MiniGame is looked up on the pass object's parent first, then on the object
				// itself.
				MiniGame mg = type.transform.parent.GetComponent<MiniGame>();
				if(mg == null)
					mg = type.GetComponent<MiniGame>();
				
				newMG.myMix = mg.myMix;
				newMG.Actions.Clear();
				newMG.Actions = mg.Actions;
				
				newMG.Init();
				
				type.DestroyFalseCollider();
				
				Object.DestroyImmediate(PassControlBack);
				intermediateObject.SetActive(false);
				initialized = true;
			}
		}
	}

	void Start()
	{
		MGBackButton[] buttons = (MGBackButton[])FindObjectsOfType(typeof(MGBackButton));
		
		// Start acts only if some button's OnEnableInterface has already created an intermediate
		// object by then. It takes the first one found and stops.
		if(buttons.Length < 2)return;
		
		for(int i = 0; i < buttons.Length; i++)
		{
			if(buttons[i].intermediateObject != null)
			{
				if(myMG == null)
					myMG = this.gameObject.AddComponent<MiniGame>();
				
				MiniGame mg = buttons[i].intermediateObject.GetComponent<MiniGame>();
				
				myMG.myMix = mg.myMix;
				myMG.Actions.Clear();
				myMG.Actions = mg.Actions;
				
				myMG.Init();
				
				gameObject.GetComponent<ControlMiniGameObject>().InitMiniGame();
				
				Object.DestroyImmediate(buttons[i].intermediateObject);
				AHint.instance.IsProcess = false;
				
				return;
			}  
		}
	}
}
