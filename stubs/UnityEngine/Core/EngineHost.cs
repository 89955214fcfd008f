// Stand-in for Unity's UnityEngine: the player loop and the host's side (frames, scenes, prefabs, data folders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal sealed class InvokeEntry
		{
			internal string method;
			internal float due;
			internal float repeat;
		}

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneList = new List<string>();
		static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
		internal static int AssetMode;
		static float fixedTime;

		/// Seconds of one frame (unscaled).
		public static float FrameTime = 1f / 60f;
		/// Exceptions thrown by the game's scripts (logged as Unity does, and kept here).
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// Raised once a frame after LateUpdate, for built-in components that run on their own.
		public static event Action OnEngineFrame;

		/// Registers a builder that fills a scene when it is loaded by name.
		public static void RegisterScene(string name, Action builder)
		{
			sceneBuilders[name] = builder;
			if (!sceneList.Contains(name))
				sceneList.Add(name);
		}

		internal static int SceneIndex(string name)
		{
			return sceneList.IndexOf(name);
		}

		/// Registers a factory that builds the prefab Resources.Load returns for a path.
		public static void RegisterPrefab(string path, Func<GameObject> factory)
		{
			Resources.RegisterPrefab(path, factory);
		}

		/// Registers the asset (e.g. an AudioClip of a given length) Resources.Load returns for a path and its type.
		public static void RegisterAsset(string path, Object asset)
		{
			Resources.RegisterAsset(path, asset);
		}

		/// Builds objects that are assets (prefabs): they take no part in the scene until instantiated.
		public static T BuildAsset<T>(Func<T> build)
		{
			AssetMode++;
			try
			{
				return build();
			}
			finally
			{
				AssetMode--;
			}
		}

		/// Clears every object and scheduled work: a fresh engine, as at the player's start.
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToList())
				if (go.transform.parent == null)
					DestroyNow(go);
			sceneObjects.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			endOfFrame.Clear();
			sceneBuilders.Clear();
			sceneList.Clear();
			Exceptions.Clear();
			OnEngineFrame = null;
			Resources.ResetRegistry();
			Time.ResetClock();
			Input.EngineReset();
			Application.ResetState();
			fixedTime = 0f;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				Step();
		}

		public static void RunSeconds(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime));
			RunFrames(frames);
		}

		/// Runs frames until the condition holds or the time (unscaled seconds) is over; true when it held.
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.realtimeSinceStartup + maxSeconds;
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end)
					return false;
				Step();
			}
			return true;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.isDestroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.isDestroyed && mb.enabled && mb.awoken)
						list.Add(mb);
			}
			return list;
		}

		/// One frame of the player loop.
		public static void Step()
		{
			Time.Advance(FrameTime);
			Input.EngineDispatchMouse();
			while (fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour mb in LiveBehaviours())
					if (mb.started && mb.enabled && !mb.isDestroyed)
						Messages.Call(mb, "FixedUpdate", null);
				Physics.EngineStep(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
					Messages.Call(mb, "Update", null);
			RunInvokes();
			RunCoroutines();
			RunStarts();
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
					Messages.Call(mb, "LateUpdate", null);
			OnEngineFrame?.Invoke();
			// OnGUI is called once a frame here, while Unity calls it several times a frame: at
			// least once for layout and once for repaint, plus once for each input event.
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.enabled && !mb.isDestroyed && Messages.Has(mb, "OnGUI"))
					Messages.Call(mb, "OnGUI", null);
			foreach (Coroutine c in endOfFrame.ToArray())
			{
				endOfFrame.Remove(c);
				c.waitingFor = null;
				StepCoroutine(c);
			}
			Input.EngineEndFrame();
			RunDestroys();
			RunLoads();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started || mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
					continue;
				mb.started = true;
				// an IEnumerator Start runs as a coroutine
				if (Messages.Call(mb, "Start", null) is IEnumerator routine)
					mb.StartCoroutine(routine);
			}
		}

		static void RunInvokes()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.isDestroyed)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.isDestroyed)
						continue;
					foreach (InvokeEntry e in mb.invokes.ToArray())
					{
						if (e.due > Time.time || !mb.invokes.Contains(e))
							continue;
						if (e.repeat > 0f)
							e.due += e.repeat;
						else
							mb.invokes.Remove(e);
						if (Messages.Find(mb.GetType(), e.method).Length == 0)
							Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + e.method + " couldn't be called.");
						else
							Messages.Call(mb, e.method, null);
					}
				}
			}
		}

		static void RunCoroutines()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.isDestroyed)
					continue;
				foreach (Component comp in go.components.ToArray())
				{
					if (!(comp is MonoBehaviour mb))
						continue;
					foreach (Coroutine c in mb.coroutines.ToArray())
					{
						if (c.finished || c.frame == Time.frameCount || endOfFrame.Contains(c) || !Ready(c))
							continue;
						c.waitingFor = null;
						StepCoroutine(c);
					}
				}
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitingFor;
			if (w == null)
				return true;
			if (w is WaitForSeconds)
				return Time.time >= c.resumeTime;
			if (w is Coroutine inner)
				return inner.finished;
			if (w is AsyncOperation op)
				return op.isDone;
			// A WaitForFixedUpdate counts as ready at once. The frame check in RunCoroutines then
			// holds it back one frame, so it resumes in the next frame's coroutine pass after
			// Update. Unity resumes it right after the next fixed step.
			if (w is WaitForFixedUpdate)
				return true;
			return true;
		}

		/// Runs a coroutine until its next yield.
		internal static void StepCoroutine(Coroutine c)
		{
			while (!c.finished && c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					ReportException(e);
					FinishCoroutine(c);
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitingFor = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds w)
					c.resumeTime = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame)
					endOfFrame.Add(c);
				else if (y is Coroutine inner && inner.finished)
					continue;
				return;
			}
			FinishCoroutine(c);
		}

		internal static void FinishCoroutine(Coroutine c)
		{
			c.finished = true;
			endOfFrame.Remove(c);
			c.owner?.coroutines.Remove(c);
		}

		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			c.OnEngineAdded();
			if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
				AwakeAndEnable(mb);
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.enabledCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enabledCalled = true;
				Messages.Call(mb, "OnEnable", null);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enabledCalled)
				return;
			mb.enabledCalled = false;
			Messages.Call(mb, "OnDisable", null);
		}

		internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				GameObject g = t.gameObject;
				if (g.isDestroyed || g.isAsset || !ActiveUpTo(t, go.transform))
					continue;
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.isDestroyed)
						continue;
					if (nowActive)
						AwakeAndEnable(mb);
					else
					{
						Disable(mb);
						foreach (Coroutine co in mb.coroutines.ToArray())
							FinishCoroutine(co);
					}
				}
			}
		}

		static bool ActiveUpTo(Transform t, Transform top)
		{
			for (; t != top; t = t.parentTransform)
				if (!t.gameObject.activeSelf)
					return false;
			return true;
		}

		internal static void BehaviourEnabledChanged(Behaviour b, bool enabled)
		{
			if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (enabled)
				AwakeAndEnable(mb);
			else
				Disable(mb);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!pendingDestroy.Exists(p => ReferenceEquals(p.obj, obj)))
				pendingDestroy.Add((obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var p in pendingDestroy.ToArray())
			{
				if (p.due > Time.time)
					continue;
				pendingDestroy.Remove(p);
				if (p.obj)
					DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					if (!(c is Transform))
						DestroyComponent(c);
				go.isDestroyed = true;
				go.transform.isDestroyed = true;
				if (go.transform.parentTransform != null)
					go.transform.parentTransform.children.Remove(go.transform);
				sceneObjects.Remove(go);
			}
			else if (obj is Transform tr)
				DestroyNow(tr.gameObject);
			else if (obj is Component c)
				DestroyComponent(c);
			else
				obj.isDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.isDestroyed)
				return;
			if (c is MonoBehaviour mb)
			{
				Disable(mb);
				if (mb.awoken)
					Messages.Call(mb, "OnDestroy", null);
				foreach (Coroutine co in mb.coroutines.ToArray())
					FinishCoroutine(co);
				mb.invokes.Clear();
			}
			c.OnEngineRemoved();
			c.isDestroyed = true;
			c.gameObject?.components.Remove(c);
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation { sceneName = name, additive = additive };
			pendingLoads.Add(op);
			Application.isLoadingLevel = true;
			return op;
		}

		static void RunLoads()
		{
			while (pendingLoads.Count > 0)
			{
				AsyncOperation op = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				if (!op.additive)
				{
					foreach (GameObject go in sceneObjects.ToList())
						if (!go.isDestroyed && go.transform.parent == null && !go.keepOnLoad)
							DestroyNow(go);
					Application.SetLoaded(op.sceneName);
				}
				if (sceneBuilders.TryGetValue(op.sceneName, out Action build))
				{
					try
					{
						build();
					}
					catch (Exception e)
					{
						ReportException(e);
					}
				}
				op.progress = 1f;
				op.isDone = true;
				Application.isLoadingLevel = pendingLoads.Count > 0;
				int index = SceneIndex(op.sceneName);
				foreach (MonoBehaviour mb in LiveBehaviours())
					if (!mb.isDestroyed && Messages.Has(mb, "OnLevelWasLoaded"))
						Messages.Call(mb, "OnLevelWasLoaded", index);
			}
		}

		// ---- lookup ----

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.isDestroyed || (!includeInactive && !go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.isDestroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		/// An array of the asked type, as Unity returns it (so callers may cast it to T[]).
		internal static Object[] Typed(IEnumerable<Object> objects, Type type, Type fallback = null)
		{
			List<Object> list = objects.ToList();
			Type element = typeof(Object).IsAssignableFrom(type) ? type : fallback ?? typeof(Object);
			Array array = Array.CreateInstance(element, list.Count);
			for (int i = 0; i < list.Count; i++)
				array.SetValue(list[i], i);
			return (Object[])array;
		}
	}
}
