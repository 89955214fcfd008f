// Stand-in for the iTween plug-in: the tween component that runs one tween on its GameObject, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class iTween
{
	public string type, method, tweenName;
	public float time = 1f, delay;
	public EaseType easeType = EaseType.easeOutExpo;
	public LoopType loopType = LoopType.none;
	public bool isRunning;

	Hashtable args;
	Func<float, float> ease;
	bool stopped, reverse, useRealTime, isLocal;
	float delayLeft, elapsed, lastE;
	Vector3 from, to;
	Vector3[] path;
	object valueFrom, valueTo, currentValue;
	List<ColorTarget> colors;
	AudioSource audioSource;
	float volumeFrom, volumeTo, pitchFrom, pitchTo;

	class ColorTarget
	{
		public tk2dBaseSprite sprite;
		public tk2dTextMesh text;
		public Material material;
		public Color from, to;
	}

	void Init(Hashtable a, string type, string method)
	{
		args = a;
		this.type = type;
		this.method = method;
		tweenName = a["name"] as string;
		if (a.Contains("time"))
			time = F(a["time"]);
		if (a.Contains("delay"))
			delay = F(a["delay"]);
		easeType = Parse(a["easetype"], EaseType.easeOutExpo);
		loopType = Parse(a["looptype"], LoopType.none);
		useRealTime = Flag("ignoretimescale", false);
		isLocal = Flag("islocal", false);
		ease = type == "shake" ? (t => t) : EaseFunction(easeType);
		delayLeft = delay;
	}

	static T Parse<T>(object o, T fallback) where T : struct
	{
		if (o is T v)
			return v;
		if (o is string s && Enum.TryParse(s, true, out T parsed))
			return parsed;
		return fallback;
	}

	bool Flag(string key, bool fallback)
	{
		return args.Contains(key) && args[key] != null ? Convert.ToBoolean(args[key]) : fallback;
	}

	void Update()
	{
		if (stopped)
			return;
		float dt = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!isRunning)
		{
			delayLeft -= dt;
			if (delayLeft > 0f)
				return;
			dt = -delayLeft;
			TweenStart();
			if (stopped)
				return;
		}
		elapsed += dt;
		if (elapsed >= time)
		{
			Complete();
			return;
		}
		float p = elapsed / time;
		Apply(ease(reverse ? 1f - p : p));
		Callback("onupdate");
	}

	// After the delay: replaces a running tween of the same kind, reads the start values, sends onstart.
	void TweenStart()
	{
		isRunning = true;
		if (type != "value")
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.isRunning && !other.stopped && other.type == type)
					other.Dispose();
		Transform tr = transform;
		switch (type)
		{
			case "move": StartMove(tr); break;
			case "rotate": StartRotate(tr); break;
			case "scale": StartScale(tr); break;
			case "color": StartColor(); break;
			case "value":
				valueFrom = args["from"];
				valueTo = args["to"];
				currentValue = ValueAt(0f);
				break;
			case "audio":
				audioSource = args["audiosource"] as AudioSource;
				if (audioSource == null)
					audioSource = GetComponent<AudioSource>();
				if (audioSource != null)
				{
					volumeFrom = audioSource.volume;
					volumeTo = args.Contains("volume") ? F(args["volume"]) : volumeFrom;
					pitchFrom = audioSource.pitch;
					pitchTo = args.Contains("pitch") ? F(args["pitch"]) : pitchFrom;
				}
				break;
			case "shake":
				from = method == "position" ? (isLocal ? tr.localPosition : tr.position) : (isLocal ? tr.localEulerAngles : tr.eulerAngles);
				to = Amount();
				break;
		}
		lastE = 0f;
		Callback("onstart");
	}

	void StartMove(Transform tr)
	{
		Vector3 current = isLocal ? tr.localPosition : tr.position;
		if (method == "by")
			to = Amount();
		else if (args.Contains("path"))
		{
			List<Vector3> nodes = new List<Vector3>();
			if (args["path"] is Vector3[] points)
				nodes.AddRange(points);
			else if (args["path"] is Transform[] marks)
				foreach (Transform m in marks)
					nodes.Add(isLocal ? m.localPosition : m.position);
			if (nodes.Count == 0 || (nodes[0] != current && Flag("movetopath", true)))
				nodes.Insert(0, current);
			path = nodes.ToArray();
		}
		else
		{
			from = current;
			object p = args["position"];
			to = Axes(p is Transform t ? (isLocal ? t.localPosition : t.position) : p is Vector3 v ? v : current);
		}
		if (args.Contains("speed") && F(args["speed"]) > 0f)
			time = Length() / F(args["speed"]);
	}

	void StartRotate(Transform tr)
	{
		if (method != "to")
			to = Amount() * (method == "by" ? 360f : 1f);
		else
		{
			from = isLocal ? tr.localEulerAngles : tr.eulerAngles;
			Vector3 target = Axes(args["rotation"] is Vector3 r ? r : from);
			to = new Vector3(from.x + DeltaAngle(from.x, target.x), from.y + DeltaAngle(from.y, target.y), from.z + DeltaAngle(from.z, target.z));
		}
		if (args.Contains("speed") && F(args["speed"]) > 0f)
			time = (method == "to" ? to - from : to).magnitude / F(args["speed"]);
	}

	void StartScale(Transform tr)
	{
		Vector3 current = tr.localScale;
		object s = args["scale"];
		Vector3 given = Axes(s is Transform t ? t.localScale : s is Vector3 v ? v : current);
		if (method == "from")
		{
			from = given;
			to = current;
			// In this stub the object jumps to the given scale only when the delay has run out,
			// whereas iTween's ScaleFrom sets it as soon as it is called.
			tr.localScale = given;
		}
		else
		{
			from = current;
			to = given;
		}
	}

	// tk2d sprites and text meshes get their color set; any other renderer gets its material's color.
	void StartColor()
	{
		// Only this stub colors tk2d sprites and text meshes. iTween itself knows nothing of tk2d
		// and tweens the renderer's material color, along with lights and GUI elements.
		colors = new List<ColorTarget>();
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		tk2dTextMesh text = GetComponent<tk2dTextMesh>();
		if (sprite != null)
			colors.Add(new ColorTarget { sprite = sprite });
		if (text != null)
			colors.Add(new ColorTarget { text = text });
		Renderer r = GetComponent<Renderer>();
		if (colors.Count == 0 && r != null && r.material != null)
			colors.Add(new ColorTarget { material = r.material });
		foreach (ColorTarget c in colors)
		{
			c.from = GetColor(c);
			Color target = args["color"] is Color given ? given : c.from;
			if (args.Contains("r"))
				target.r = F(args["r"]);
			if (args.Contains("g"))
				target.g = F(args["g"]);
			if (args.Contains("b"))
				target.b = F(args["b"]);
			if (args.Contains("alpha"))
				target.a = F(args["alpha"]);
			if (args.Contains("a"))
				target.a = F(args["a"]);
			c.to = target;
		}
	}

	static Color GetColor(ColorTarget c)
	{
		if (c.sprite != null)
			return c.sprite.color;
		if (c.text != null)
			return c.text.color;
		return c.material.color;
	}

	static void SetColor(ColorTarget c, Color color)
	{
		if (c.sprite != null)
			c.sprite.color = color;
		else if (c.text != null)
		{
			c.text.color = color;
			c.text.Commit();
		}
		else if (c.material != null)
			c.material.color = color;
	}

	// Sets the tweened state for eased progress e (0 = start, 1 = end; may overshoot).
	void Apply(float e)
	{
		Transform tr = transform;
		switch (type)
		{
			case "move":
				// Any "space" argument is ignored, so the offset always follows the object's own
				// rotation; iTween honours space for MoveBy and can move along world axes.
				if (method == "by")
					tr.position += tr.rotation * (to * (e - lastE));
				else if (path != null)
				{
					Vector3 p = PathPoint(e);
					SetPosition(tr, p);
					// The look-ahead is fixed at 0.05 here, whereas iTween reads it from a
					// "lookahead" argument, which defaults to 0.05.
					Vector3 ahead = PathPoint(Math.Min(1f, e + 0.05f)) - p;
					if (Flag("orienttopath", false) && ahead.magnitude > 1e-5f)
						tr.rotation = Quaternion.LookRotation(ahead);
				}
				else
					SetPosition(tr, Lerp(from, to, e));
				break;
			case "rotate":
				// In the relative branch, as with MoveBy, a "space" argument is ignored and the
				// turn is always about the object's own axes; iTween's RotateBy and RotateAdd
				// honour space.
				if (method == "to")
					SetEuler(tr, Lerp(from, to, e));
				else
					tr.localRotation = tr.localRotation * Quaternion.Euler(to * (e - lastE));
				break;
			case "scale":
				tr.localScale = Lerp(from, to, e);
				break;
			case "color":
				foreach (ColorTarget c in colors)
					SetColor(c, LerpColor(c.from, c.to, e));
				break;
			case "value":
				currentValue = ValueAt(e);
				break;
			case "audio":
				if (audioSource != null)
				{
					audioSource.volume = volumeFrom + (volumeTo - volumeFrom) * e;
					audioSource.pitch = pitchFrom + (pitchTo - pitchFrom) * e;
				}
				break;
			case "shake":
				float k = 1f - e;
				Vector3 offset = e >= 1f ? Vector3.zero : new Vector3(to.x * UnityEngine.Random.Range(-k, k),
					to.y * UnityEngine.Random.Range(-k, k), to.z * UnityEngine.Random.Range(-k, k));
				if (method == "position")
					SetPosition(tr, from + offset);
				else
					SetEuler(tr, from + offset);
				break;
		}
		lastE = e;
	}

	// The end: final values exactly, then oncomplete; looping tweens start over instead of going away.
	void Complete()
	{
		Apply(reverse ? 0f : 1f);
		Callback("onupdate");
		if (loopType == LoopType.none)
		{
			Dispose();
			Callback("oncomplete");
			if (Flag("oncompletedestroy", false))
				Destroy(gameObject);
			return;
		}
		elapsed = 0f;
		if (loopType == LoopType.pingPong)
			reverse = !reverse;
		else
			Apply(0f);
		Callback("oncomplete");
	}

	void Finish()
	{
		if (!isRunning)
			TweenStart();
		if (stopped)
			return;
		loopType = LoopType.none;
		reverse = false;
		Complete();
	}

	void Dispose()
	{
		if (stopped)
			return;
		stopped = true;
		isRunning = false;
		live.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		stopped = true;
		isRunning = false;
		live.Remove(this);
	}

	void Callback(string key)
	{
		string name = args[key] as string;
		if (string.IsNullOrEmpty(name))
			return;
		GameObject target = gameObject;
		if (args.Contains(key + "target"))
		{
			target = args[key + "target"] as GameObject;
			if (target == null)
				return;
		}
		object param = type == "value" && key == "onupdate" ? currentValue : args[key + "params"];
		Send(target, name, param);
	}

	Vector3 Axes(Vector3 v)
	{
		if (args.Contains("x"))
			v.x = F(args["x"]);
		if (args.Contains("y"))
			v.y = F(args["y"]);
		if (args.Contains("z"))
			v.z = F(args["z"]);
		return v;
	}

	Vector3 Amount()
	{
		return Axes(args["amount"] is Vector3 v ? v : Vector3.zero);
	}

	void SetPosition(Transform tr, Vector3 p)
	{
		if (isLocal)
			tr.localPosition = p;
		else
			tr.position = p;
	}

	void SetEuler(Transform tr, Vector3 euler)
	{
		if (isLocal)
			tr.localEulerAngles = euler;
		else
			tr.eulerAngles = euler;
	}

	object ValueAt(float e)
	{
		if (valueFrom is Vector2 a2 && valueTo is Vector2 b2)
			return a2 + (b2 - a2) * e;
		if (valueFrom is Vector3 a3 && valueTo is Vector3 b3)
			return Lerp(a3, b3, e);
		if (valueFrom is Color ac && valueTo is Color bc)
			return LerpColor(ac, bc, e);
		if (valueFrom is Rect ar && valueTo is Rect br)
			return new Rect(ar.x + (br.x - ar.x) * e, ar.y + (br.y - ar.y) * e,
				ar.width + (br.width - ar.width) * e, ar.height + (br.height - ar.height) * e);
		float f = IsNumber(valueFrom) ? F(valueFrom) : 0f;
		float g = IsNumber(valueTo) ? F(valueTo) : f;
		return f + (g - f) * e;
	}

	// A Catmull-Rom curve through the path nodes, the ends extended by mirrored phantom nodes.
	Vector3 PathPoint(float u)
	{
		int n = path.Length;
		if (n == 1)
			return path[0];
		float s = Math.Max(0f, Math.Min(1f, u)) * (n - 1);
		int i = Math.Min((int)s, n - 2);
		float t = s - i;
		Vector3 p1 = path[i], p2 = path[i + 1];
		Vector3 p0 = i > 0 ? path[i - 1] : p1 + (p1 - p2);
		Vector3 p3 = i + 2 < n ? path[i + 2] : p2 + (p2 - p1);
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	float Length()
	{
		if (path == null)
			return (to - from).magnitude;
		float length = 0f;
		int samples = 10 * path.Length;
		Vector3 last = PathPoint(0f);
		for (int i = 1; i <= samples; i++)
		{
			Vector3 p = PathPoint(i / (float)samples);
			length += (p - last).magnitude;
			last = p;
		}
		return length;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	static Color LerpColor(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f)
			d -= 360f;
		if (d < -180f)
			d += 360f;
		return d;
	}
}
