/*
 * Runs the text console: typed text is uppercased and offered to the static handler events in a
 * fixed order. If no handler claims it, the text goes to the hooked Conversable or is reported as
 * an unknown function. Claimed lines go into a recall list that keeps a blank entry at index 0,
 * which the Up and Down arrows walk while the field has focus. Awake sets the static instance
 * reference, and the Expanded flag drives a CanvasGroup fade and decides whether entered text is
 * processed at all.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Event = UnityEngine.Event;

public partial class ConsoleController : MonoBehaviour {
	public readonly bool DO_LOG = false;

	[Header("Input")]
	[SerializeField] InputField inputField;
	[Header("Debug")]
	[SerializeField, Multiline(4)] string debugHistory;
	public static ConsoleController ConsoleInstance;

	[System.Serializable]
	public class TimeStampedString {
		public string str;
		public int timestamp;
	}

	/// <summary>
	/// Setting it kills running tweens on the CanvasGroup and fades to fully visible or hidden over
	/// 1.2 seconds; OnTextEntered ignores input while it is false.
	/// </summary>
	public bool Expanded {
		get { return _expanded; }
		set {
			_expanded = value;
			CanvasGroup canv = GetComponent<CanvasGroup>();
			canv.DOKill();
			canv.DOFade(_expanded ? 1 : 0, 1.2f);
		}
	}
	public static Conversable CurrentConversable { get; private set; }

	bool _expanded = true;

	List<TimeStampedString> commandHistory = new List<TimeStampedString>();
	int historyPosition;

	void Awake() {
		ConsoleInstance = this; //singleton, baby

	}

	void Start() {
		if (Application.isEditor || Debug.isDebugBuild) {
			// Preloaded lines get timestamp -1; after the blank entry is appended and the list
			// reversed, the blank sits at index 0 and the last debug line at index 1.
			commandHistory.AddRange(Array.ConvertAll<string, TimeStampedString>(debugHistory.ToUpperInvariant().Split('\n'),
				(c) => { var s = new TimeStampedString(); s.timestamp = -1; s.str = c; return s; } ));

			commandHistory.Add(new TimeStampedString());
			commandHistory.Reverse();
		}

		Expanded = true;
		inputField.text = string.Empty;
		FocusConsole();
	}

	public void ClearField() {
		inputField.text = string.Empty;
	}

	public void FocusConsole() {
		if(DO_LOG) Debug.Log("Focus Console");
		inputField.Select();
		inputField.MoveTextEnd(false);
		inputField.ActivateInputField();
		inputField.ProcessEvent(Event.KeyboardEvent("end"));
	}

	public bool HasFocus() {
		return inputField.isFocused;
	}

	void Update() {
		// Holding F7 and pressing F5 fades the console out in 0.2 s without changing Expanded, so
		// entered text is still processed.
		if (Input.GetKey(KeyCode.F7) && Input.GetKeyDown(KeyCode.F5)) {
			CanvasGroup canv = GetComponent<CanvasGroup>();
			canv.DOKill();
			canv.DOFade(0, 0.2f);
		}
		if (inputField.isFocused) {
			bool historyShifted = false;
			if (Input.GetKeyDown(KeyCode.UpArrow)) {
				historyPosition++;
				historyShifted = true;
			}
			if (Input.GetKeyDown(KeyCode.DownArrow)) {
				historyPosition--;
				historyShifted = true;
			}

			if (historyShifted && commandHistory.Count > 0) {
				// Up moves to older entries; the clamp keeps the index in range, so with history
				// [blank, A, B] pressing Up three times stops at 2 and shows B.
				historyPosition = Mathf.Clamp(historyPosition, 0, commandHistory.Count - 1);
				inputField.text = commandHistory[historyPosition].str;
				inputField.caretPosition = inputField.text.Length;
			}
		}
	}

	public void OnValueChanged() {
		// Uppercasing keeps typed text in the same case as the preloaded history.
		inputField.text = inputField.text.ToUpper();

		if(commandHistory.Count == 0) {
			commandHistory.Add(new TimeStampedString());
		}
	}

	public void OnTextEntered() {
		var text = inputField.text;
		if (DO_LOG) Debug.Log("text entered: " + text + "(Expanded = " + Expanded + ")");

		if (!Expanded) {
			return;
		}
		if (text == string.Empty) {
			return;
		}

		if (commandHistory.Count == 0) {
			commandHistory.Add(new TimeStampedString());
		}
		// Recall restarts from the blank entry after each submission.
		historyPosition = 0;
		var timestamp = Time.frameCount;
		Log.AddEntry(LogEntryType.think, text, -1);
		ConsoleCallbackCommand callback = RunConsoleLine(text, timestamp);

		// Handlers can set flag bits in their results to keep the typed text or to skip
		// refocusing.
		if ((callback & ConsoleCallbackCommand.DoNotClearConsole) != ConsoleCallbackCommand.DoNotClearConsole) {
			if(DO_LOG) Debug.Log("Clearing Console");
			ClearField();
		}
		if ((callback & ConsoleCallbackCommand.DoNotRefocusConsole) != ConsoleCallbackCommand.DoNotRefocusConsole) {
			if(DO_LOG) Debug.Log("Refocusing Console");
			FocusConsole();
		}

		if (callback == ConsoleCallbackCommand.NotHandled) {
			if (CurrentConversable) {
				CurrentConversable.Hear(text);
				ClearField();
			}
			else {
				WhalePlayer.PlayerInstance.OnWhaleCodeExecutionException(new FunctionNotFoundException("Function not found from console", text.Trim()));
				TBAW_GA_Interface.FireConsoleEvent(text, TBAW_GA_Interface.ConsoleSubType.InvalidCall);
			}
		}
	}

	/// <summary>
	/// Runs only the OnFunctionCallFromFunction handlers, in subscription order, OR-ing their
	/// commands and stopping at the first result that includes Handled; unlike RunConsoleLine it
	/// records nothing in history.
	/// </summary>
	public static ConsoleCallbackCommand RunInternalNonFunctionFunction(string text) {
		ConsoleCallbackCommand callback = ConsoleCallbackCommand.NotHandled;
		var timestamp = Time.frameCount;
		if (OnFunctionCallFromFunction != null) {
			var funcs = OnFunctionCallFromFunction.GetInvocationList();
			//invoke with "guaranteedEarly" array
			foreach (var func in funcs) {
				var result = (ConsoleCallbackResult)func.DynamicInvoke(text, timestamp);
				callback |= result.consoleCallbackCommand;
				if ((callback & ConsoleCallbackCommand.Handled) == ConsoleCallbackCommand.Handled) {
					break; //if the callback has been satisfied, stop calling further functions
				}
			}
		}
		return callback;
	}

	ConsoleCallbackCommand RunConsoleLine(string text, int timestamp) {
		ConsoleCallbackCommand callback = ConsoleCallbackCommand.NotHandled;
		// Guaranteed listeners hear the line first and cannot claim it; then OnFunctionCall
		// handlers run, followed by OnFunctionCallLate ones.
		if (OnFunctionCallGuaranteed != null) OnFunctionCallGuaranteed(text, timestamp);
		var funclist = new Func<string, int, ConsoleCallbackResult>[] { OnFunctionCall, OnFunctionCallLate };
		foreach (var functionset in funclist) {
			if (functionset != null) {
				var funcs = functionset.GetInvocationList();
				//invoke with "guaranteedEarly" array
				foreach (var func in funcs) {
					var result = (ConsoleCallbackResult)func.DynamicInvoke(text, timestamp);
					callback |= result.consoleCallbackCommand;
					if(DO_LOG) Debug.Log(callback + " after " + func);
					// The first handler that sets Handled ends the search and the line is recorded
					// for recall, so if an early handler claims it, no late handler is called.
					if ((callback & ConsoleCallbackCommand.Handled) == ConsoleCallbackCommand.Handled) {
						var item = new TimeStampedString();
						item.str = text;
						item.timestamp = timestamp;
						AddCommandToHistory(item);
						if (DO_LOG) Debug.Log("Function caught " + func);
						return callback; //if the callback has been satisfied, stop calling further functions
					}
				}
			}
			if (DO_LOG) Debug.Log("late not late");
		}
		return callback;
	}

	void AddCommandToHistory(TimeStampedString command) {
		for (int i = 0; i < commandHistory.Count; i++) {
			if (commandHistory[i].str == command.str) {
				commandHistory.RemoveAt(i);
				break;
			}
		}
		// Example: with [blank, A, B], entering B removes its older copy and gives [blank, B, A].
		// Insert at 1 needs at least one entry, which OnTextEntered ensures.
		commandHistory.Insert(1, command); //we want the command at position 1, because position 0 should always be a blank line
	}

	public void HookUpConversable(Conversable conversable) {
		CurrentConversable = conversable;
	}

	public void UnhookConversable() {
		CurrentConversable = null;
	}
}
