// Stand-in for the Unity engine: objects, components and the coroutine scheduler that src/ calls.
// It is not the engine; a host (the example, the tests) runs its frames with Coroutine.RunFrames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		// No scenes load here, so every object already lives until the process ends.
		public static void DontDestroyOnLoad(Object target) { }

		// A destroyed GameObject starts no more components and its coroutines stop at the next frame.
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
				go.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal bool destroyed;

		// Awake runs at once, Start before the next frame, public or private as in Unity.
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.gameObject = this;
			component.Call("Awake");
			Coroutine.toStart.Add(component);
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject { get; internal set; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return new Coroutine(this, null, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return new Coroutine(this, methodName, (IEnumerator)Call(methodName));
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Coroutine.running)
				if (c.owner == this && c.name == methodName)
					c.isDone = true;
		}

		internal object Call(string methodName)
		{
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			return GetType().GetMethod(methodName, any, Type.EmptyTypes)?.Invoke(this, null);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine. It waits a frame on null, the given time on WaitForSeconds, until done on a
	/// WWW or a Coroutine, and runs a yielded IEnumerator to its end before going on.
	/// </summary>
	public sealed class Coroutine
	{
		internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly Stopwatch clock = Stopwatch.StartNew();

		internal readonly MonoBehaviour owner;
		internal readonly string name;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		double resumeAt;

		public bool isDone { get; internal set; }

		internal Coroutine(MonoBehaviour owner, string name, IEnumerator routine)
		{
			this.owner = owner;
			this.name = name;
			stack.Push(routine);
			Step();
			if (!isDone)
				running.Add(this);
		}

		/// <summary>
		/// The host's frame loop: runs one frame, or frames until the condition holds (a minute at most).
		/// </summary>
		public static void RunFrames(Func<bool> until = null)
		{
			Stopwatch limit = Stopwatch.StartNew();
			do
			{
				if (limit.Elapsed > TimeSpan.FromMinutes(1))
					throw new TimeoutException("frames ran a minute without reaching the condition");
				Frame();
				Thread.Sleep(1);
			} while (until != null && !until());
		}

		static void Frame()
		{
			foreach (MonoBehaviour component in toStart.ToArray())
			{
				toStart.Remove(component);
				if (!component.gameObject.destroyed)
					component.Call("Start");
			}
			foreach (Coroutine c in running.ToArray())
			{
				if (c.owner.gameObject.destroyed)
					c.isDone = true;
				else if (!c.isDone && c.Ready())
					c.Step();
				if (c.isDone)
					running.Remove(c);
			}
		}

		bool Ready()
		{
			switch (waitingFor)
			{
				case WaitForSeconds _: return clock.Elapsed.TotalSeconds >= resumeAt;
				case WWW www: return www.isDone;
				case Coroutine other: return other.isDone;
				default: return true;
			}
		}

		void Step()
		{
			while (stack.Count > 0 && !isDone)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
				}
				else if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
				}
				else
				{
					waitingFor = top.Current;
					if (waitingFor is WaitForSeconds wait)
						resumeAt = clock.Elapsed.TotalSeconds + wait.seconds;
					return;
				}
			}
			isDone = true;
		}
	}
}
