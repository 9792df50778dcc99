/*
 * Scripts a guided movement tutorial as one Start coroutine that posts quest messages to the log
 * and waits for the player to type specific commands. HandleCommand records each command from
 * ConsoleController.OnFunctionCallGuaranteed into latestCommand, which WaitFor polls every frame;
 * some waits also end early when the whale's body part reaches a given position. Combined steps
 * are first offered all at once with typo detection. If WaitFor gives up, didFinish stays false
 * and the tutorial walks through the same moves one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPrototype : MonoBehaviour
{
	public float expireTime;
	public float shortBetween;
	public float waitCompliment;
	public float waitDo;

	public float waitForTypoTime;

	private bool didFinish = false;
	private string latestCommand = null;
	private LogEntryData latestEntry;

	void Awake ()
	{
		ConsoleController.OnFunctionCallGuaranteed += HandleCommand;
	}

	void OnDestroy()
	{
		ConsoleController.OnFunctionCallGuaranteed -= HandleCommand;
	}

	IEnumerator Start ()
	{
		Message ("It's tutorial time! Let's get you moving.");
		yield return new WaitForSeconds (waitCompliment);
		yield return ExpireLatest ();

		Message ("Type TAIL UP and press [ENTER].");

		yield return WaitFor (new [] { "TAIL UP" }, bodyPartPosition: new [] {
			new BodyPartPosition () { bodyPart = BodyPart.Tail, position = Position.Up }
		});

		yield return ExpireLatest ();

		Message ("Type TAIL DOWN and press [ENTER].");

		yield return WaitFor (new [] { "TAIL DOWN" });

		yield return ExpireLatest ();

		Message ("Look at you! You’re moving forward, looking great!");
		yield return new WaitForSeconds (waitCompliment);
		yield return ExpireLatest ();

		Message ("Now move your LEFT FLIPPER UP and then LEFT FLIPPER STRAIGHT.");

		yield return WaitFor (new [] { "LEFT FLIPPER UP", "LEFT FLIPPER STRAIGHT" }, true, waitForTypoTime);
		yield return ExpireLatest ();

		// didFinish is false here only when the combined wait above exited on an unexpected
		// command.
		if (!didFinish) {

			Message ("Type LEFT FLIPPER UP and press [ENTER].");

			yield return WaitFor (new [] { "LEFT FLIPPER UP" }, bodyPartPosition: new [] {
				new BodyPartPosition () { bodyPart = BodyPart.LeftFlipper, position = Position.Up }
			});

			yield return ExpireLatest ();

			Message ("Type LEFT FLIPPER STRAIGHT and press [ENTER].");
			yield return WaitFor (new [] { "LEFT FLIPPER STRAIGHT" });
			yield return ExpireLatest ();
		}

		Message ("You’re on a roll! You can also move LEFT FLIPPER DOWN, FORE or BACK");

		yield return new WaitForSeconds (waitDo);
		yield return ExpireLatest ();

		Message ("Time to move on. RESET to return to a normal position.");
		yield return WaitFor (new [] { "RESET" });
		yield return ExpireLatest ();

		Message ("Let's do a somersault! Bend your BODY EXTREME DOWN and use your tail to move forward.");
		yield return WaitFor (new [] { "BODY EXTREME DOWN", "TAIL UP", "TAIL DOWN" }, true, waitForTypoTime);
		yield return ExpireLatest ();

		if (!didFinish) {

			Message ("Type BODY EXTREME DOWN.");

			yield return WaitFor (new [] { "BODY EXTREME DOWN" }, bodyPartPosition: new [] {
				new BodyPartPosition () { bodyPart = BodyPart.Body, position = Position.VeryDown }
			});
			yield return ExpireLatest ();

			Message ("Type TAIL UP and press [ENTER].");

			yield return WaitFor (new [] { "TAIL UP" }, bodyPartPosition: new [] {
				new BodyPartPosition () { bodyPart = BodyPart.Tail, position = Position.Up }
			});

			yield return ExpireLatest ();

			Message ("Type TAIL DOWN and press [ENTER].");

			yield return WaitFor (new [] { "TAIL DOWN" });

			yield return ExpireLatest ();
		}

		Message ("Good job. Type the command SHOW LABELS to see other movement options.");

		yield return WaitFor (new [] { "SHOW LABELS" });

		yield return ExpireLatest ();

		Message ("Awesome! Try experimenting with various movements.");

		yield return new WaitForSeconds (waitDo);
		yield return ExpireLatest ();

		Message ("Tip: Use the arrow keys [UP] and [DOWN] to see previous commands.");

		yield return new WaitForSeconds (waitDo);
		yield return ExpireLatest ();

		Message ("Sweet! When you feel good using these basic commands you can HIDE LABELS.");

		yield return WaitFor (new [] { "HIDE LABELS" });

		yield return ExpireLatest ();

		Message ("Tutorial complete.");
	}

	public void Message (string text)
	{
		latestEntry = Log.AddEntry (LogEntryType.quest, text);
	}

	IEnumerator ExpireLatest ()
	{
		// latestEntry is set by Message, so a message must be posted before each expiry.
		latestEntry.Expire ();
		yield return new WaitForSeconds (expireTime);
	}

	IEnumerator WaitFor (string[] texts, bool exitOnTypo = false, float typoDelay = 0, BodyPartPosition[] bodyPartPosition = null)
	{
		didFinish = false;

		var time = Time.time;
		// latestCommand isn't cleared between waits, so a command typed earlier that equals the
		// next expected text completes that step at once.
		var initCommand = latestCommand;

		for (int i = 0; i < texts.Length; i++) {

			var text = texts [i];
			// Steps must be matched in order: the loop waits until texts[i] is the latest command
			// before moving to the next step, e.g. LEFT FLIPPER UP, then LEFT FLIPPER STRAIGHT.
			while (text.Trim ().ToUpper () != latestCommand) {

				// A body-part target counts only for the step with the same index, and only when
				// the array has that many entries.
				if (bodyPartPosition != null
				    && (bodyPartPosition.Length - 1) >= i &&
				    WhalePlayer.PlayerInstance.Body.GetBodyPartPosition (bodyPartPosition [i].bodyPart) ==
				    bodyPartPosition [i].position) {
					break;
				}

				// A typo exit needs a new command since the wait began and more than typoDelay
				// seconds elapsed. If the latest command then matches none of the expected texts,
				// in any order, the wait ends without setting didFinish.
				if (exitOnTypo && initCommand != latestCommand && Time.time - time > typoDelay) {
					bool mayBeTypo = false;

					foreach (var part in texts) {
						mayBeTypo |= (part == latestCommand);
					} 

					if (!mayBeTypo) {
						yield break;
					}
				}
				yield return null;
			}
		}

		yield return new WaitForSeconds (shortBetween);

		didFinish = true;
	}

	void HandleCommand (string text, int timestamp)
	{
		latestCommand = text;
	}
}
