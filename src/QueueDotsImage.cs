/*
 * Sizes a UI rect to unitLength × units wide and one unit high, showing the length of the player's
 * command queue. In play mode, units follows the queue count when a function is queued or entered
 * and drops to zero when commands are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class QueueDotsImage : MonoBehaviour
{
    public int units = 0;
    public float unitLength = 20;

    private void Start()
    {
        if (Application.isPlaying)
        {
            WhalePlayer.PlayerInstance.Mind.OnFunctionQueued += Mind_OnFunctionQueued;
            WhalePlayer.PlayerInstance.Mind.OnFunctionEntered += Mind_OnFunctionQueued;
            WhalePlayer.PlayerInstance.Mind.OnClearAllCommands += () => units = 0;
        }
    }

    private void Mind_OnFunctionQueued(List<CompiledFunction> queue, List<Frame> stack)
    {
        units = queue.Count;
    }

    // Update is called once per frame
    void Update ()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(unitLength * units, unitLength);
    }
}
