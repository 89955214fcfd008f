// Stand-in for Unity's UnityEngine: MonoBehaviour (Invoke, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeTime;
		internal int frame = -1;
		internal bool finished;
	}

	/// <summary>
	/// Unlike Unity's MonoBehaviour, there is no StopAllCoroutines, IsInvoking or StopCoroutine
	/// taking a Coroutine or IEnumerator, so of these calls only StopCoroutine(string) ends a
	/// coroutine, and only one started by name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<EngineHost.InvokeEntry> invokes = new List<EngineHost.InvokeEntry>();

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new EngineHost.InvokeEntry { method = methodName, due = Time.time + time, repeat = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new EngineHost.InvokeEntry { method = methodName, due = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke()
		{
			invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(i => i.method == methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this };
			c.stack.Push(routine);
			coroutines.Add(c);
			EngineHost.StepCoroutine(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (!gameObject.activeInHierarchy)
				return StartCoroutine((IEnumerator)null);
			IEnumerator routine = Messages.Call(this, methodName, value, true) as IEnumerator;
			if (routine == null)
				return null;
			Coroutine c = StartCoroutine(routine);
			c.methodName = methodName;
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.methodName == methodName)
					EngineHost.FinishCoroutine(c);
		}
	}
}
