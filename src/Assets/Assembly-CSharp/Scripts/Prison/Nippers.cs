/*
 * Animates the nippers cutting the prison grate lock inside the pop-up window. The child sprites
 * start transparent; StartCrossing fades them in, deactivates the root Window and plays the
 * animation. CrossStart and CrossEnd switch per-frame cross-fading of the "Nippers" clip on and
 * off. Hide fades the nippers out, shows the lock, hides the grate, starts PrisonMovingGrate and
 * messages the grate object; OnHidden then destroys this object.
 */
using UnityEngine;

public class Nippers : MonoBehaviour {
	public GameObject grate;
	public GameObject grateLock;
	public GameObject movingGrate;
    private bool cross;

	void Start () {

		// The movement clip sits on the higher layer, so it takes weight first wherever both clips
		// animate the same properties.
		animation["Nippers"].layer = 0;
		animation["NippersMovement"].layer = 1;

		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();

		for(int i = 0; i < sprites.Length; i++)
		{
			// Keeps each sprite's RGB and zeroes its alpha, so the nippers stay invisible until
			// StartCrossing.
			sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0);
		}
	}

    private void StartCrossing()
    {
        iTween.ColorTo(gameObject, iTween.Hash("a", 1.0f, "time", 0.5f, "includechildren", true));
		transform.root.gameObject.GetComponent<Window>().DeactivateWindow();
        animation.Play();
    }

    void Update()
    {
		if (cross) 
		{
			animation.CrossFade("Nippers");
		}
    }

    private void CrossStart()
    {
        cross = true;

        enabled = true;
    }
    private void CrossEnd()
    {
        // Turning the component off stops Update until the next CrossStart.
        enabled = false;
		cross = false;

		animation.Stop("Nippers");
    }

    private void PlayCrossSound()
    { 
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Prison", "PliersAction");
    }

    private void Hide()
    {        
		// iTween calls OnHidden on this object when the fade-out finishes.
		iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", 1.0f, "includechildren", true, "oncomplete", "OnHidden"));

		iTween.ColorTo(grateLock, iTween.Hash("a", 1f, "time", 1.0f));
		iTween.ColorTo(grate, iTween.Hash("a", 0f, "time", 1.0f));

		movingGrate.GetComponent<PrisonMovingGrate>().StartAnimation();

		grate.SendMessage ("MoveGratesOnMainScene", SendMessageOptions.DontRequireReceiver);
    }

	private void OnHidden()
	{
		Destroy (gameObject);
	}
}
