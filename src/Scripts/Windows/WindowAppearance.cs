/*
 * Animates a window's appearance and removal in response to Window's broadcast messages. On
 * creation it moves root's non-camera children under a new "Objects" node and, for preloaded
 * windows, adds a background prefab. An animated show scales Objects from half size at an offset
 * to full size at the centre, while every sprite, text mesh and movie clip fades from zero to its
 * target alpha. That target is 1, or the alpha recorded by the last scan for elements that were
 * partly transparent. Animated removal shrinks and fades out, stops particles, and asks
 * WindowsManager to remove the window when done. Colliders stay disabled during both animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowAppearance : MonoBehaviour
{
	/// <summary>
	/// Alpha of a sprite that was not fully opaque at the last scan; the show animation restores it
	/// instead of 1.
	/// </summary>
	public class TransSpr
	{
		public tk2dBaseSprite spr;

		public float a;

		public TransSpr(tk2dBaseSprite s, float alpha)
		{
			this.spr = s;
			this.a = alpha;
		}
	}

	/// <summary>
	/// a is the alpha of color and a2 the alpha of color2.
	/// </summary>
	public class TransTxt
	{
		public tk2dTextMesh spr;

		public float a;

		public float a2;

		public TransTxt(tk2dTextMesh s, float alpha, float alpha2)
		{
			this.spr = s;
			this.a = alpha;
			this.a2 = alpha2;
		}
	}

	public class TransMCB
	{
		public MovieClipBehaviour mcb;

		public float a;

		public TransMCB(MovieClipBehaviour s, float alpha)
		{
			this.mcb = s;
			this.a = alpha;
		}
	}

	/// <summary>
	/// Converts fromStartXY from pixels into local units for the show start position.
	/// </summary>
	public Camera moveCamera;

	private GameObject blackBackGround;

	/// <summary>
	/// The node scaled and moved by every animation; DeactivateWindow finds it at Root/Objects.
	/// </summary>
	private GameObject windowObjects;

	public float appearanceTime = 0.5f;

	public string DefaultBackground = "BlackBackgoundSimple";

	public string soundGroup = "Sounds";

	public string appearingSound = "WindowOpened";

	public bool animatedShow = true;

	public bool animatedHide = true;

	private Window wnd;

	/// <summary>
	/// Pixel offset from screen centre where the next animated show starts.
	/// </summary>
	private Vector2 fromStartXY = Vector2.zero;

	private List<WindowAppearance.TransSpr> transparent = new List<WindowAppearance.TransSpr>();

	private List<WindowAppearance.TransTxt> transparentT = new List<WindowAppearance.TransTxt>();
	
	private List<WindowAppearance.TransMCB> transparentMCB = new List<WindowAppearance.TransMCB>();

	/// <summary>
	/// Particle systems that were playing at the last hide; later animated shows replay them.
	/// </summary>
	private List<ParticleSystem> activeParticles;

	/// <summary>
	/// Components faded by the last hide, so OnHidden can finish their named tweens.
	/// </summary>
	private List<MonoBehaviour> tweens = new List<MonoBehaviour>();
	
	public static float currentPopupRemovingTime = 0.5f;

	public GameObject BlackBackground
	{
		get
		{
			return this.blackBackGround;
		}
	}

	/// <summary>
	/// Linear search by Unity object equality; the GetTrans overloads return the matching record or
	/// null.
	/// </summary>
	private bool ContainsTrans(tk2dBaseSprite s)
	{
		for (int i = 0; i < this.transparent.Count; i++)
		{
			if (this.transparent[i].spr == s)
			{
				return true;
			}
		}
		return false;
	}

	private WindowAppearance.TransSpr GetTrans(tk2dBaseSprite s)
	{
		for (int i = 0; i < this.transparent.Count; i++)
		{
			if (this.transparent[i].spr == s)
			{
				return this.transparent[i];
			}
		}
		return null;
	}

	private bool ContainsTrans(tk2dTextMesh t)
	{
		for (int i = 0; i < this.transparentT.Count; i++)
		{
			if (this.transparentT[i].spr == t)
			{
				return true;
			}
		}
		return false;
	}

	private WindowAppearance.TransTxt GetTrans(tk2dTextMesh t)
	{
		for (int i = 0; i < this.transparentT.Count; i++)
		{
			if (this.transparentT[i].spr == t)
			{
				return this.transparentT[i];
			}
		}
		return null;
	}
	
	private bool ContainsTrans(MovieClipBehaviour mcb)
	{
		for (int i = 0; i < this.transparentMCB.Count; i++)
		{
			if (this.transparentMCB[i].mcb == mcb)
			{
				return true;
			}
		}
		return false;
	}

	private WindowAppearance.TransMCB GetTrans(MovieClipBehaviour mcb)
	{
		for (int i = 0; i < this.transparentMCB.Count; i++)
		{
			if (this.transparentMCB[i].mcb == mcb)
			{
				return this.transparentMCB[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Relies on wnd.root already being assigned. Objects is created first, so MoveObjects can skip
	/// it.
	/// </summary>
	private void OnWindowCreated(Window src)
	{
		this.wnd = src;
		this.windowObjects = new GameObject("Objects");
		this.windowObjects.transform.parent = this.wnd.root.transform;
		this.windowObjects.transform.localPosition = Vector3.zero;
		this.InstanciateBackground();
		this.MoveObjects();
		wnd.windowState = Window.State.Hidden;
	}

	/// <summary>
	/// i advances only when a child stays: reparenting removes the child from root, so the next one
	/// shifts into slot i. Example: [Camera, Panel, Objects] keeps Camera, moves Panel, skips
	/// Objects. Cameras nested inside the moved objects then go back under root, so scaling never
	/// reaches them.
	/// </summary>
	private void MoveObjects()
	{
		int i = 0;
		while (i < this.wnd.root.transform.childCount)
		{
			GameObject gameObject = this.wnd.root.transform.GetChild(i).gameObject;
			if (gameObject == this.blackBackGround || gameObject == this.windowObjects)
			{
				i++;
			}
			else if (gameObject.camera == null)
			{
				gameObject.transform.parent = this.windowObjects.transform;
			}
			else
			{
				i++;
			}
		}
		Camera[] movedCameras = this.windowObjects.GetComponentsInChildren<Camera>();
		i = 0;
		while (i < movedCameras.Length)
		{
			movedCameras[i].transform.parent = this.wnd.root.transform;
			i++;
		}
	}

	/// <summary>
	/// Runs once, only for preloaded windows with a non-empty prefab name. Example: GetDepth().x of
	/// 90 puts the background at local z 89.
	/// </summary>
	private void InstanciateBackground()
	{
		if (this.wnd.preloaded && this.blackBackGround == null && !string.IsNullOrEmpty(this.DefaultBackground))
		{
			this.blackBackGround = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effects/Shadow/" + this.DefaultBackground));
			this.blackBackGround.transform.parent = base.gameObject.transform;
			Vector2 depth = this.wnd.GetDepth();
			this.blackBackGround.transform.localPosition = new Vector3(0f, 0f, depth.x - 1f);
		}
	}

	/// <summary>
	/// Example: on a 1024x768 screen, srcPoint (612, 384) gives (100, 0).
	/// </summary>
	private void OnWindowWasAdded(Vector2 srcPoint)
	{
		this.fromStartXY = srcPoint - new Vector2((float)Screen.width / 2f, (float)Screen.height / 2f);
	}

	/// <summary>
	/// The instant path neither locks nor plays sound. The animated path disables colliders until
	/// OnShowed. The sound needs both group and name non-empty. The scan runs after
	/// OnAnimatedWindowShowStarted, so alphas changed by those handlers are recorded.
	/// </summary>
	private void OnShowWindow()
	{
		if (!this.animatedShow)
		{
			this.PreShowWindow();
			this.ScanTransparents();
			this.showObjects(0f, true);
		}
		else
		{
			this.Lock();
			this.PreShowWindow();
			this.ScanTransparents();
			this.showObjects(this.appearanceTime, true);
			if (!string.IsNullOrEmpty(this.soundGroup) && !string.IsNullOrEmpty(this.appearingSound))
			{
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(this.soundGroup, this.appearingSound);
			}
		}
	}

	protected void WindowWasShown()
	{
		this.wnd.windowState = Window.State.Visible;
		base.BroadcastMessage("OnWindowWasShown", SendMessageOptions.DontRequireReceiver);
	}

	protected void PreHideWindow()
	{
		this.wnd.windowState = Window.State.Hiding;
		base.BroadcastMessage("OnAnimatedWindowHideStarted", SendMessageOptions.DontRequireReceiver);
	}

	protected void PreShowWindow()
	{
		this.wnd.windowState = Window.State.Showing;
		base.BroadcastMessage("OnAnimatedWindowShowStarted", SendMessageOptions.DontRequireReceiver);
	}

	protected void PreScanTransparent()
	{
		base.BroadcastMessage("OnPreScanTransparent", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns without acting when animatedHide is off. The scan records current alphas for the
	/// next show. Colliders stay disabled until the window is removed, and Delay is the hide
	/// duration.
	/// </summary>
	public void OnDelayedRemove(Window.DRCData data)
	{
		if (!this.animatedHide)
		{
			return;
		}
		this.wnd.visible = true;
		this.PreHideWindow();
		this.ScanTransparents();
		this.Lock();
		this.hideObjects(data.Delay, data.Destroy, true);
		QuickReplicaController.HideQuickReplica();
	}

	/// <summary>
	/// The instant show path with no callback resets scale, position and alphas to their resting
	/// values, ready for the next show, while Window.Hide blanks the cameras.
	/// </summary>
	private void OnHideWindow()
	{
		this.showObjects(0f, false);
		this.wnd.windowState = Window.State.Hidden;
	}

	/// <summary>
	/// OnPreScanTransparent goes out first, so handlers' alpha changes are what gets recorded. Only
	/// elements with alpha not exactly 1 are kept.
	/// </summary>
	private void ScanTransparents()
	{
		this.PreScanTransparent();
		this.transparent.Clear();
		this.transparentT.Clear();
		this.transparentMCB.Clear();
		tk2dBaseSprite[] sprites = base.gameObject.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			if (sprite.color.a != 1f)
			{
				this.transparent.Add(new WindowAppearance.TransSpr(sprite, sprite.color.a));
			}
		}
		tk2dTextMesh[] texts = base.gameObject.transform.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh text in texts)
		{
			if (text.color.a != 1f)
			{
				this.transparentT.Add(new WindowAppearance.TransTxt(text, text.color.a, text.color2.a));
			}
		}
		MovieClipBehaviour[] clips = base.gameObject.transform.GetComponentsInChildren<MovieClipBehaviour>();
		foreach (MovieClipBehaviour clip in clips)
		{
			if (clip.movieClip.alpha != 1f)
			{
				this.transparentMCB.Add(new WindowAppearance.TransMCB(clip, clip.movieClip.alpha));
			}
		}
	}

	/// <summary>
	/// time &gt; 0 animates from the offset and half scale; otherwise everything snaps to full
	/// scale, centre and target alphas. finishCallback decides whether OnShowed runs at the end.
	/// </summary>
	public void showObjects(float time, bool finishCallback)
	{
		tk2dBaseSprite[] sprites = this.wnd.transform.GetComponentsInChildren<tk2dBaseSprite>();
		tk2dTextMesh[] texts = this.wnd.transform.GetComponentsInChildren<tk2dTextMesh>();
		MovieClipBehaviour[] clips = this.wnd.transform.GetComponentsInChildren<MovieClipBehaviour>();
		if (time > 0f)
		{
			this.windowObjects.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			this.windowObjects.transform.localPosition = CMHelper.returnUnitsFromPixelsInDepth(this.moveCamera, this.fromStartXY.x, this.fromStartXY.y, 0f);
			// With time scale zero (paused), the branch below adds ignoretimescale so the tweens
			// still run.
			if (Time.timeScale != 0f)
			{
				if (finishCallback)
				{
					iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
					{
					"scale",
					Vector3.one,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeOutBack,
					"oncomplete",
					"OnShowed",
					"oncompletetarget",
					base.gameObject
					}));
				}
				else
				{
					iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
					{
					"scale",
					Vector3.one,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeOutBack
					}));
				}
				iTween.MoveTo(this.windowObjects, iTween.Hash(new object[]
				{
				"position",
				Vector3.zero,
				"time",
				time,
				"islocal",
				true
				}));
			}
			else
			{
				if (finishCallback)
				{
					iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
					{
					"scale",
					Vector3.one,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeOutBack,
					"ignoretimescale",
					true,
					"oncomplete",
					"OnShowed",
					"oncompletetarget",
					base.gameObject
					}));
				}
				else
				{
					iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
					{
					"scale",
					Vector3.one,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeOutBack,
					"ignoretimescale",
					true
					}));
				}
				iTween.MoveTo(this.windowObjects, iTween.Hash(new object[]
				{
				"position",
				Vector3.zero,
				"time",
				time,
				"islocal",
				true,
				"ignoretimescale",
				true
				}));
			}
			// Each element starts at alpha 0 and fades to 1 or to its recorded alpha.
			for (int i = 0; i < sprites.Length; i++)
			{
				tk2dBaseSprite sprite = sprites[i];
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
				if (!this.ContainsTrans(sprite))
				{
					this.runAlpha(sprite.gameObject, 1f, time);
				}
				else
				{
					float mean = this.GetTrans(sprite).a;
					this.runAlpha(sprite.gameObject, mean, time);
				}
			}
			for (int j = 0; j < texts.Length; j++)
			{
				tk2dTextMesh text = texts[j];
				text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
				text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, 0f);
				if (!this.ContainsTrans(text))
				{
					this.runAlpha(text.gameObject, 1f, time);
				}
				else
				{
					float val = this.GetTrans(text).a;
					float val2 = this.GetTrans(text).a2;
					this.runAlpha(text.gameObject, val, val2, time);
				}
				// Commit applies the changed colors to the text mesh.
				text.Commit();
			}
			for (int k = 0; k < clips.Length; k++)
			{
				MovieClipBehaviour clip = clips[k];
				clip.colorTransform = new Color(clip.colorTransform.r, clip.colorTransform.g, clip.colorTransform.b, 0f);
				clip.movieClip.alpha = 0f;
				if (!this.ContainsTrans(clip))
				{
					this.runAlpha(clip.gameObject, 1f, time);
				}
				else
				{
					float mean2 = this.GetTrans(clip).a;
					this.runAlpha(clip.gameObject, mean2, time);
				}
			}
			// The first animated show only creates the list. Later shows replay systems recorded
			// by hideObjects and restart the window's interactive particles by root name.
			ParticleSystem[] particles = base.gameObject.transform.GetComponentsInChildren<ParticleSystem>();
			if (this.activeParticles == null)
			{
				this.activeParticles = new List<ParticleSystem>();
			}
			else
			{
				for (int l = 0; l < particles.Length; l++)
				{
					if (this.activeParticles.Contains(particles[l].GetComponent<ParticleSystem>()))
					{
						particles[l].GetComponent<ParticleSystem>().Play();
					}
				}
				GlobalsBridge.Instance.InteractiveParticlesManager.StartWindowSystem(base.transform.root.name);
			}
		}
		else
		{
			this.windowObjects.transform.localScale = Vector3.one;
			this.windowObjects.transform.localPosition = Vector3.zero;
			for (int m = 0; m < sprites.Length; m++)
			{
				tk2dBaseSprite sprite = sprites[m];
				if (!this.ContainsTrans(sprite))
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
				}
				else
				{
					sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, this.GetTrans(sprite).a);
				}
			}
			for (int n = 0; n < texts.Length; n++)
			{
				tk2dTextMesh text = texts[n];
				if (!this.ContainsTrans(text))
				{
					text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
					text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, 1f);
				}
				else
				{
					text.color = new Color(text.color.r, text.color.g, text.color.b, this.GetTrans(text).a);
					text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, this.GetTrans(text).a2);
				}
				text.Commit();
			}
			for (int p = 0; p < clips.Length; p++)
			{
				MovieClipBehaviour clip = clips[p];
				clip.colorTransform = new Color(clip.colorTransform.r, clip.colorTransform.g, clip.colorTransform.b, 0f);
				if (!this.ContainsTrans(clip))
				{
					clip.movieClip.alpha = 1f;
				}
				else
				{
					clip.movieClip.alpha = this.GetTrans(clip).a;
				}
			}
			if (finishCallback)
			{
				this.OnShowed();
			}
		}
	}

	/// <summary>
	/// Colliders come back before OnWindowWasShown, so its handlers see an active window.
	/// </summary>
	private void OnShowed()
	{
		this.Unlock();
		this.WindowWasShown();
	}

	/// <summary>
	/// Scales to half size; with callback set, OnHidden runs on this object with destroy once the
	/// scale tween ends. Fades get the name "WindowAppearanceHide" so OnHidden can finish them.
	/// Playing particle systems are recorded before every system is stopped and cleared.
	/// </summary>
	private void hideObjects(float time, bool destroy, bool callback)
	{
		this.tweens.Clear();
		if (Time.timeScale != 0f)
		{
			if (callback)
			{
				iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
				{
				"scale",
				new Vector3(0.5f, 0.5f, 1f),
				"time",
				time,
				"easetype",
				iTween.EaseType.easeInBack,
				"oncompletetarget",
				base.gameObject,
				"oncomplete",
				"OnHidden",
				"oncompleteparams",
				destroy
				}));
			}
			else
			{
				iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
				{
				"scale",
				new Vector3(0.5f, 0.5f, 1f),
				"time",
				time,
				"easetype",
				iTween.EaseType.easeInBack
				}));
			}
		}
		else if (callback)
		{
			iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
			{
			"scale",
			new Vector3(0.5f, 0.5f, 1f),
			"time",
			time,
			"easetype",
			iTween.EaseType.easeInBack,
			"ignoretimescale",
			true,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"OnHidden",
			"oncompleteparams",
			destroy
			}));
		}
		else
		{
			iTween.ScaleTo(this.windowObjects, iTween.Hash(new object[]
			{
			"scale",
			new Vector3(0.5f, 0.5f, 1f),
			"time",
			time,
			"easetype",
			iTween.EaseType.easeInBack,
			"ignoretimescale",
			true
			}));
		}
		tk2dBaseSprite[] sprites = this.wnd.transform.GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			this.runAlphaOut(sprites[i].gameObject, 0f, time);
		}
		this.tweens.AddRange(sprites);
		tk2dTextMesh[] texts = this.wnd.transform.GetComponentsInChildren<tk2dTextMesh>();
		for (int j = 0; j < texts.Length; j++)
		{
			this.runAlphaOut(texts[j].gameObject, 0f, time);
		}
		this.tweens.AddRange(texts);
		MovieClipBehaviour[] clips = this.wnd.transform.GetComponentsInChildren<MovieClipBehaviour>();
		for (int k = 0; k < clips.Length; k++)
		{
			this.runAlphaOut(clips[k].gameObject, 0f, time);
		}
		this.tweens.AddRange(clips);
		ParticleSystem[] particles = base.gameObject.transform.GetComponentsInChildren<ParticleSystem>();
		if (this.activeParticles == null)
		{
			this.activeParticles = new List<ParticleSystem>();
		}
		this.activeParticles.Clear();
		GlobalsBridge.Instance.InteractiveParticlesManager.StopWindowSystem(base.transform.root.name);
		for (int l = 0; l < particles.Length; l++)
		{
			if (particles[l].GetComponent<ParticleSystem>().isPlaying)
			{
				this.activeParticles.Add(particles[l].GetComponent<ParticleSystem>());
			}
			particles[l].GetComponent<ParticleSystem>().Stop();
			particles[l].GetComponent<ParticleSystem>().Clear();
		}
	}

	/// <summary>
	/// Finishes any hide fade still running (destroyed components are skipped), then removes the
	/// Window on the hierarchy root.
	/// </summary>
	private void OnHidden(bool destroy)
	{
		for (int i = 0; i < this.tweens.Count; i++)
		{
			if (this.tweens[i] != null)
			{
				iTween.StopByNameAndComplete(tweens[i].gameObject, "WindowAppearanceHide");
			}
		}
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(base.transform.root.GetComponent<Window>(), destroy);
	}

	/// <summary>
	/// includechildren is false because the per-component loops give each child its own tween. The
	/// timescale check matches showObjects.
	/// </summary>
	private void runAlpha(GameObject go, float mean, float time)
	{
		if (Time.timeScale != 0f)
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"a",
			mean,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false
			}));
		}
		else
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"a",
			mean,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false,
			"ignoretimescale",
			true
			}));
		}
	}

	/// <summary>
	/// Text overload that also fades color2 through a2.
	/// </summary>
	private void runAlpha(GameObject go, float val, float val2, float time)
	{
		if (Time.timeScale != 0f)
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"a",
			val,
			"a2",
			val2,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false
			}));
		}
		else
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"a",
			val,
			"a2",
			val2,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false,
			"ignoretimescale",
			true
			}));
		}
	}

	/// <summary>
	/// Like runAlpha, but names the tween so OnHidden can complete it.
	/// </summary>
	private void runAlphaOut(GameObject go, float mean, float time)
	{
		if (Time.timeScale != 0f)
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"name",
			"WindowAppearanceHide",
			"a",
			mean,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false
			}));
		}
		else
		{
			iTween.ColorTo(go, iTween.Hash(new object[]
			{
			"name",
			"WindowAppearanceHide",
			"a",
			mean,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"includechildren",
			false,
			"ignoretimescale",
			true
			}));
		}
	}

	/// <summary>
	/// Lock and Unlock route to Window's collider deactivation during animations.
	/// </summary>
	private void Lock()
	{
		this.wnd.DeactivateWindow();
	}

	private void Unlock()
	{
		this.wnd.ActivateWindow();
	}
}
