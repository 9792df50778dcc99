// Stand-in for Unity's player loop (Unity engine, not available here): the one entry the host and tests call to run a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class PlayerLoop {
		/// <summary>Called once per fixed step after FixedUpdate with Time.fixedDeltaTime.</summary>
		public static Action<float> PhysicsStep = Physics.Simulate;
		/// <summary>Called once per frame after the coroutines with Time.deltaTime.</summary>
		public static Action<float> TweenStep = dt => DG.Tweening.DOTween.ManualUpdate(dt, Time.unscaledDeltaTime);
		/// <summary>Called once per frame after LateUpdate: the cameras' render messages (nothing is drawn).</summary>
		public static Action<float> RenderStep = dt => Camera.SendRenderMessages();

		internal static readonly List<Object> destroyQueue = new List<Object>();

		/// <summary>Runs one frame: destroys queued between frames, Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Update, coroutines, tweens, LateUpdate, render messages, destroys, key release.</summary>
		public static void RunFrame(float deltaTime) {
			Input.BeginFrame();
			Time.BeginFrame(deltaTime);
			FlushDestroyQueue(); // destroyed while the scene was built: gone before their Start, as in Unity
			RunStarts();
			float step = Time.fixedDeltaTime;
			while (step > 0 && Time.fixedTimeDouble + step <= Time.timeDouble + 1e-7) {
				Time.fixedTimeDouble += step;
				Time.fixedStepCount++;
				Time.inFixedStep = true;
				try {
					ForEach(mb => mb.mFixedUpdate);
					Hook(PhysicsStep, step);
					Coroutine.RunPhase(true);
				}
				finally { Time.inFixedStep = false; }
			}
			RunStarts();
			ForEach(mb => mb.mUpdate);
			Coroutine.RunPhase(false);
			Hook(TweenStep, Time.deltaTime);
			ForEach(mb => mb.mLateUpdate);
			Hook(RenderStep, Time.deltaTime);
			FlushDestroyQueue();
			Input.EndFrame();
		}

		/// <summary>Destroys every object (with OnDisable/OnDestroy) and resets Time, Input and Random, for a new scene.</summary>
		public static void Reset() {
			destroyQueue.Clear();
			for (int pass = 0; pass < 10; pass++) {
				var live = GameObject.all.FindAll(g => !g.destroyed);
				if (live.Count == 0) break;
				foreach (var go in live) if (go.transform.parentInternal == null) Object.DestroyImmediate(go);
				foreach (var go in live) if (!go.destroyed) Object.DestroyImmediate(go);
			}
			GameObject.all.Clear();
			Lifecycle.behaviours.Clear();
			Coroutine.running.Clear();
			destroyQueue.Clear();
			DG.Tweening.DOTween.live.Clear();
			Time.Reset();
			Input.Reset();
			Random.InitState(0);
		}

		/// <summary>The player quits: OnApplicationQuit on each live behaviour of an active object.</summary>
		public static void Quit() {
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
			foreach (var mb in Lifecycle.behaviours.ToArray()) {
				if (mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
				for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
					var m = t.GetMethod("OnApplicationQuit", flags, null, Type.EmptyTypes, null);
					if (m == null) continue;
					Lifecycle.Call((Action)m.CreateDelegate(typeof(Action), mb));
					break;
				}
			}
		}

		static void RunStarts() {
			var list = Lifecycle.behaviours;
			for (int i = 0; i < list.Count; i++) {
				var mb = list[i];
				if (mb.started || mb.destroyed || !mb.awoken || !mb._enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Lifecycle.Call(mb.mStart);
				if (mb.mStartCoroutine != null) mb.StartCoroutine(mb.mStartCoroutine());
			}
		}

		static void ForEach(Func<MonoBehaviour, Action> message) {
			var list = Lifecycle.behaviours;
			int count = list.Count;
			for (int i = 0; i < count; i++) {
				var mb = list[i];
				Action a = message(mb);
				if (a == null || !mb.started || mb.destroyed || !mb._enabled || !mb.gameObject.activeInHierarchy) continue;
				Lifecycle.Call(a);
			}
		}

		static void Hook(Action<float> hook, float dt) {
			if (hook == null) return;
			try { hook(dt); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void FlushDestroyQueue() {
			while (destroyQueue.Count > 0) {
				var batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in batch) Object.DestroyImmediate(o);
			}
			GameObject.all.RemoveAll(g => g.destroyed);
			Lifecycle.behaviours.RemoveAll(mb => mb.destroyed);
		}
	}
}
