/*
 * On entering the state, expires the quest log entry left by the previous message, then waits the
 * delay and logs this message with its keys replaced. The static latest entry is shared by every
 * instance, so each new message retires the last one.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Whale Environment Control")]
	public class TutorialMessage : FsmStateAction
	{
		[UIHint(UIHint.TextArea)]
		public FsmString message;
		public FsmFloat messageDelayTime;

		Coroutine routine;

		static LogEntryData latestEntry;

		public override void Reset()
		{
			message = string.Empty;
		}

		public override void OnEnter()
		{
			if (latestEntry != null) {
				latestEntry.Expire();
				latestEntry = null;
			}

			if (message.Value != string.Empty) {
				routine = StartCoroutine(DelayMessage());
			} else {
				Finish();
			}
		}

		System.Collections.IEnumerator DelayMessage()
		{
			yield return new WaitForSeconds(messageDelayTime.Value);
			latestEntry = Log.AddEntry(LogEntryType.quest, message.Value.ReplaceKeys());

			Finish();
		}

		public override void OnExit()
		{
			// Leaving the state before the delay ends stops the coroutine, so that message is
			// never logged.
			if (routine != null) {
				StopCoroutine(routine);
			}
		}
	}
}
