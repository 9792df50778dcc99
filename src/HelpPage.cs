/*
 * Fades the help panel's CanvasGroup: it starts hidden, a console command close to "help" or "?"
 * toggles it, and it fades out on Escape or when the code areas leave the Console state.
 */
using UnityEngine;
using DG.Tweening;

public class HelpPage : MonoBehaviour {
	CanvasGroup groupIamDrunkAHAHAHA;

	void Awake () {
		groupIamDrunkAHAHAHA = GetComponent<CanvasGroup>();
	}

	void Start () {
		CodeAreasController.OnStateChange += CodeAreasController_OnStateChange;
		ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
		GetComponent<CanvasGroup>().alpha = 0f;
	}

	void OnDestroy() {
		CodeAreasController.OnStateChange -= CodeAreasController_OnStateChange;
		ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
	}

	void Update () {
		// GetKey is true every frame the key is held, so the fade is killed and restarted each of
		// those frames.
		if (Input.GetKey(KeyCode.Escape)) {
			groupIamDrunkAHAHAHA.DOKill();
			groupIamDrunkAHAHAHA.DOFade(0, 0.8f);
		}
	}

	void CodeAreasController_OnStateChange (CodeAreasController.CodeAreaState newState)
	{
		if (newState != CodeAreasController.CodeAreaState.Console) {
			groupIamDrunkAHAHAHA.DOKill();
			groupIamDrunkAHAHAHA.DOFade(0, 0.8f);
		}
	}

	ConsoleCallbackResult ConsoleController_OnFunctionCall (string rawCommand, int timeStamp)
	{
		var reso = ConsoleCallbackCommand.NotHandled;

		if (CommandTools.IsCloseToCommand(rawCommand, "help") || CommandTools.IsCloseToCommand(rawCommand, "?")) {
			groupIamDrunkAHAHAHA.DOKill();
			// Any alpha above zero, including partway through a fade-in, counts as shown, so a
			// second command fades the panel back out.
			if (groupIamDrunkAHAHAHA.alpha > 0) {
				groupIamDrunkAHAHAHA.DOFade(0, 0.8f);
			} else {
				groupIamDrunkAHAHAHA.DOFade(1, 0.8f);
			}
			// Only a matching command is reported as handled; this component is named as the
			// handler either way.
			reso = ConsoleCallbackCommand.Handled;
		}

		return new ConsoleCallbackResult() { consoleCallbackCommand = reso, handler = this };
	}
}
