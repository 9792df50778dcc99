/*
 * Starts and stops tutorials in response to console function calls. Awake stores the instance and
 * subscribes to ConsoleController.OnFunctionCall. Each call is tested against every tutorial's
 * start commands, and otherwise against "close tutorial". Starting a tutorial first ends all of
 * them, deactivating every tutorial object and expiring the last log entry, so this code leaves at
 * most one tutorial active.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {
    [System.Serializable]
    public class TutorialDefinition
    {
        public GameObject tutorialObject;
        public List<string> startCommands;
    }

    [Header("References")]
    public TutorialDefinition[] tutorials;

    private static TutorialDefinition CurrentTutorial { get; set; }

    private static TutorialManager instance { get; set; }

    public static bool TutorialPlaying {
        get {
            // True only while a tutorial has been started and its object is still active; a
            // tutorial object switched off elsewhere reads as not playing.
            return (CurrentTutorial != null && CurrentTutorial.tutorialObject.activeSelf);
        }
    }

    private void Awake() {
        instance = this;

        ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
    }

    void OnDestroy() {
        ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
    }

    public static void StartTutorial(string name) {
        // Routes a name through the same matching as a typed command, so the name must resemble
        // one of a tutorial's start commands.
        instance.ConsoleController_OnFunctionCall(name, 0);
    }

    ConsoleCallbackResult ConsoleController_OnFunctionCall(string raw, int timestamp) {
        ConsoleCallbackCommand res = ConsoleCallbackCommand.NotHandled;

        bool startedCommand = false;

        for (int i = 0; i < tutorials.Length; i++) {
            if (tutorials[i].startCommands.TrueForOne(x => CommandTools.IsCloseToCommand(raw, x))) {
                // Matching keeps going after a hit, and each start ends the previous tutorial, so
                // the last matching tutorial is the one left active.
                StartTutorial(i);
                res = ConsoleCallbackCommand.Handled;
                startedCommand = true;
            }
        }

        if (!startedCommand) {
            if (QuestionLoader.DoesMatchCode(raw, "close tutorial")) {
                EndTutorial();
                res = ConsoleCallbackCommand.Handled;
            }
        }

        return new ConsoleCallbackResult() {
            consoleCallbackCommand = res, handler = this
        };
    }

    void StartTutorial(int index) {
        EndTutorial();
        CurrentTutorial = tutorials[index];
        tutorials [index].tutorialObject.SetActive (true);
    }

    void EndTutorial() {
        CurrentTutorial = null;

        if (SingleLogView.lastEntry != null)
        {
            SingleLogView.lastEntry.Expire();
        }

        foreach (TutorialDefinition tutorial in tutorials)
        {
            tutorial.tutorialObject.SetActive (false);
        }
    }
}
