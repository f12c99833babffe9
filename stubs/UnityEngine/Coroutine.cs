// Stand-in for the Unity engine's coroutine yield types (YieldInstruction, Coroutine, WaitForSeconds, AsyncOperation; UnityEngine API).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits for its end.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal bool done;
		internal int readyFrame;
		internal Func<bool> ready;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	/// <summary>Waits until Time.time reaches the yield time plus seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
}
