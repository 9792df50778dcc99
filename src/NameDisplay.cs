/*
 * Spawns one NameObject label under this transform for each Conversable registered when Start
 * runs. It also answers the console commands that show or hide all those labels. Conversables
 * created after Start get no label.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameDisplay : MonoBehaviour
{
    public GameObject nameObjectPrefab;
    private List<NameObject> nameObjects;

    private void Awake()
    {
        nameObjects = new List<NameObject>();
    }

    private void Start()
    {
        // The same handler serves direct and nested function calls.
        ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
        ConsoleController.OnFunctionCallFromFunction += ConsoleController_OnFunctionCall;

        // Start runs after the Awake calls that register conversables in the loaded scene, so the
        // list is filled by the time it is read here.
        for (int i = 0; i < Conversable.conversables.Count; i++)
        {
            SpawnNameObject(Conversable.conversables[i]);
        }
    }

    void OnDestroy()
    {
        ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
        ConsoleController.OnFunctionCallFromFunction -= ConsoleController_OnFunctionCall;
    }

    private void SpawnNameObject(Conversable conversable)
    {
        NameObject nameObject = Instantiate(nameObjectPrefab, transform, false).GetComponent<NameObject>();
        nameObject.Initialize(conversable);
        nameObjects.Add(nameObject);
    }

    private ConsoleCallbackResult ConsoleController_OnFunctionCall(string command, int uniqueId)
    {
        // Spaces are removed and the text is uppercased, so "show names", "Show Names" and
        // "SHOWNAMES" all match, while any other command returns NotHandled.
        command = command.Replace(" ", string.Empty).ToUpper();
        
        string functionName = "NAMES";
        
        ConsoleCallbackCommand result = ConsoleCallbackCommand.NotHandled;
        if ("SHOW" + functionName == command)
        {
            foreach (NameObject nameObject in nameObjects)
            {
                nameObject.MakeVisible(true);
            }

            result = ConsoleCallbackCommand.Handled;
        }
        else if ("HIDE" + functionName == command)
        {
            foreach (NameObject nameObject in nameObjects)
            {
                nameObject.MakeVisible(false);
            }

            result = ConsoleCallbackCommand.Handled;
        }
        return new ConsoleCallbackResult {consoleCallbackCommand = result, handler = this};
    }
}
