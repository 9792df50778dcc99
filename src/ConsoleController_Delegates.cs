using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Event = UnityEngine.Event;

public class ConsoleCallbackResult {
	//I would have used tuple, but unity2016 uses Mono, so we gots no fancy stuffs
	public ConsoleCallbackCommand consoleCallbackCommand;
	public UnityEngine.Object handler;
	public bool saveToLog;

	public ConsoleCallbackResult() {
		// Results default to being logged; a handler must clear this to opt out.
		saveToLog = true;
	}

}

public partial class ConsoleController : MonoBehaviour {
	//Delegates
	public static event Func<string, int, ConsoleCallbackResult> OnFunctionCall;
	public static event Func<string, int, ConsoleCallbackResult> OnFunctionCallLate;
	/// <summary>
	/// Run only through RunInternalNonFunctionFunction, never from typed console lines.
	/// </summary>
	public static event Func<string, int, ConsoleCallbackResult> OnFunctionCallFromFunction; //for whale, this is the real meat and potatoes of fetching things early
	/// <summary>
	/// Fired once for every console line before any handler, and its result cannot mark the line
	/// handled.
	/// </summary>
	public static event Action<string, int> OnFunctionCallGuaranteed;
}
