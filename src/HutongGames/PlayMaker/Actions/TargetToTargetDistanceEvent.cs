/*
 * A PlayMaker action that, each frame, finds two view targets by name and measures the distance
 * between their focus positions. It keeps one timer for time spent farther than the threshold and
 * one for time spent nearer, and sends the matching event while a timer is past the timeout. If
 * either target is missing it sends the not-found event and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Whale Player")]
	public class TargetToTargetDistanceEvent : FsmStateAction
	{
		public FsmString target1;
		public FsmString target2;
		public FsmFloat distance = 10f;
		public FsmEvent isGreaterThanRangeEvent;
		public FsmEvent isLessThanRangeEvent;
		public FsmEvent couldNotFindTarget;
		public FsmFloat timeout = 0f;

		float timeGreaterThan;
		float timeLessThan;

		public override void OnEnter()
		{
			// Each visit to the state times the distance afresh.
			timeGreaterThan = timeLessThan = 0;
		}

		public override void OnUpdate()
		{
			ViewTarget t1 = ViewTarget.Find(target1.Value);
			ViewTarget t2 = ViewTarget.Find(target2.Value);

			if (t1 == null || t2 == null) {
				Fsm.Event(couldNotFindTarget);
				Finish();
				return;
			}

			Vector3 pos1 = t1.FocusPosition;
			Vector3 pos2 = t2.FocusPosition;

			float dist = Vector3.Distance(pos1, pos2);
			if (dist > distance.Value) {
				timeGreaterThan += Time.deltaTime;
			} else {
				timeGreaterThan = 0;
			}

			// With the default timeout of zero, this fires on the first frame beyond range. A
			// distance exactly equal to the threshold resets both timers.
			if (timeGreaterThan > timeout.Value) {
				Fsm.Event(isGreaterThanRangeEvent);
			}

			if (dist < distance.Value) {
				timeLessThan += Time.deltaTime;
			} else {
				timeLessThan = 0;
			}

			if (timeLessThan > timeout.Value) {
				Fsm.Event(isLessThanRangeEvent);
			}
		}
	}
}
