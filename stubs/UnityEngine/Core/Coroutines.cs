// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds and WaitForFixedUpdate (Unity engine, not available here): coroutines stepped by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Base of what a coroutine can yield; a subclass keeps the coroutine waiting while KeepWaiting is true (polled each frame).</summary>
	public class YieldInstruction {
		public virtual bool KeepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		enum Wait { Frame, Seconds, Fixed, Instruction }

		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		Wait wait;
		int yieldFrame;
		long yieldFixedStep;
		double resumeAt;
		YieldInstruction instruction;

		Coroutine() { }

		/// <summary>Waiting on a coroutine lasts until it has finished or been stopped.</summary>
		public override bool KeepWaiting { get { return !done; } }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			running.Add(c);
			c.Step();
			return c;
		}

		internal static void StopAll(MonoBehaviour owner) {
			foreach (var c in running) if (c.owner == (object)owner) c.done = true;
		}

		/// <summary>Resumes the coroutines whose wait is over: the fixed-step kind (WaitForFixedUpdate) or the per-frame kinds.</summary>
		internal static void RunPhase(bool fixedStep) {
			int count = running.Count;
			for (int i = 0; i < count; i++) {
				var c = running[i];
				if (c.done) continue;
				if (c.owner == null) { c.done = true; continue; }
				bool ready;
				switch (c.wait) {
					case Wait.Fixed: ready = fixedStep && Time.fixedStepCount > c.yieldFixedStep; break;
					case Wait.Frame: ready = !fixedStep && Time.frameCount > c.yieldFrame; break;
					case Wait.Seconds: ready = !fixedStep && Time.frameCount > c.yieldFrame && Time.timeDouble >= c.resumeAt; break;
					default: ready = !fixedStep && !c.instruction.KeepWaiting; break;
				}
				if (ready) c.Step();
			}
			running.RemoveAll(c => c.done);
		}

		void Step() {
			while (!done) {
				if (stack.Count == 0) { done = true; return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (done) return;
				if (!moved) { stack.Pop(); continue; }
				object y = top.Current;
				yieldFrame = Time.frameCount;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds ws) { wait = Wait.Seconds; resumeAt = Time.timeDouble + ws.seconds; return; }
				if (y is WaitForFixedUpdate) { wait = Wait.Fixed; yieldFixedStep = Time.fixedStepCount; return; }
				if (y is YieldInstruction yi) {
					if (!yi.KeepWaiting) continue;
					wait = Wait.Instruction;
					instruction = yi;
					return;
				}
				wait = Wait.Frame;
				return;
			}
		}
	}
}
