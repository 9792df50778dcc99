/*
 * Connects the player interpreter's events to a RollingQueue and its animator. A queued function
 * is expanded into the queue, and an instruction change that matches an entry steps the animator
 * to the next command one frame later. When the call stack empties, the queue is cleaned, and a
 * clear event resets it. While no function runs, a timer rolls the display one slot every StepTime
 * so it drains, and each change rewrites the debugView text.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class RollingQueueHookupper : MonoBehaviour
{
    [HeaderAttribute("References")]
    public RollingQueueAnimator rollingQueueAnimator;

    [Multiline(50), SerializeField]
    string debugView;

    RollingQueue rollingQueue;
    WhaleCodeInterpreter whaleMind;
    float autoRollTimer;

    private void Start()
    {
        whaleMind = WhalePlayer.PlayerInstance.Mind;
        whaleMind.OnFunctionQueued += Whale_OnFunctionQueued;
        whaleMind.OnFunctionEntered += Whale_OnFunctionEntered;
        whaleMind.OnFunctionExited += Whale_OnFunctionExited;
        whaleMind.OnFunctionInstructionPointerChange += Whale_OnFunctionInstructionPointerChange;
        whaleMind.OnClearAllCommands += Whale_OnClearAllCommands;
        rollingQueue = new RollingQueue();
    }
    private void Update()
    {
        UpdateForcedStep();
    }
    /// <summary>
    /// While a function runs, the timer is held at StepTime, so the first idle frame pushes it past
    /// the limit and rolls at once; later rolls follow every StepTime.
    /// </summary>
    void UpdateForcedStep()
    {
        if (whaleMind.CurrentFunction == null)
        {
            autoRollTimer += Time.deltaTime;
        }
        else
        {
            autoRollTimer = whaleMind.StepTime - float.Epsilon;
        }
        if (autoRollTimer > whaleMind.StepTime)
        {
            autoRollTimer = 0f;
            rollingQueueAnimator.Step(rollingQueue.RollQueue());
        }
    }

    void Whale_OnFunctionQueued(List<CompiledFunction> queue, List<Frame> stack)
    {
        // Only the last queued function is expanded, so each event is expected to add exactly one.
        rollingQueue.AddExpand(queue[queue.Count - 1].FormattedFunctionLines);
        DisplayQueueDebug();
    }
    void Whale_OnFunctionEntered(List<CompiledFunction> queue, List<Frame> stack)
    {
    }
    void Whale_OnFunctionInstructionPointerChange(List<CompiledFunction> queue, List<Frame> stack)
    {
        // Display and step happen only when the pointer moved to a newly matched entry.
        if (rollingQueue.ParseInstruction(queue, stack))
        {
            DisplayQueueDebug();
            GotoNextOncePerFrame();
        }
    }
    void Whale_OnFunctionExited(List<CompiledFunction> queue, List<Frame> stack)
    {
        // Cleanup happens only when the whole call stack has emptied, not on each nested return.
        if (stack.Count == 0)
        {
            rollingQueue.CleanRecent();
            DisplayQueueDebug();
        }
    }

    void Whale_OnClearAllCommands()
    {
        var emptyRollQueue = rollingQueue.ClearAll();
        if (emptyRollQueue != null)
        {
            rollingQueueAnimator.Step(emptyRollQueue);
        }
        DisplayQueueDebug();
    }

    void GotoNextOncePerFrame()
    {
        // Cancels a step still waiting, so several pointer changes in one frame lead to a single
        // MoveToNextCommand on the next frame.
        StopAllCoroutines();
        StartCoroutine(GotoNextCr());
    }

    IEnumerator GotoNextCr()
    {
        yield return null;
        GotoNext();
    }
    void GotoNext()
    {
        
        var pair = rollingQueue.MoveToNextCommand();
        
        if (pair != null)
        {
            rollingQueueAnimator.Step(pair);
        }
    }

    
    /// <summary>
    /// Writes one row per queue entry: its rootID, "&gt;" at the pointer, one glyph per block level
    /// ("/" start, "|" mid, "\" end, "{" solo), then the code and UID.
    /// </summary>
    void DisplayQueueDebug()
    {
        var builder = new StringBuilder();
        var entireQueue = rollingQueue.entireQueue;
        for (int i = 0; i < entireQueue.Count; i++)
        {
            var lineData = entireQueue[i];
            builder.Append(lineData.rootID);
            if (i == rollingQueue.queueExecutionPointer)
            {
                builder.Append(">");
            }
            else
            {
                builder.Append(" ");
            }
            for (int w = 0; w < lineData.blockDepth + 1; w++)
            {
                if (lineData.positionInBlock[w] == RollingQueueLineData.BlockPosition.mid)
                {
                    builder.Append("|");
                }
                else if (lineData.positionInBlock[w] == RollingQueueLineData.BlockPosition.end)
                {
                    builder.Append("\\");
                }
                else if (lineData.positionInBlock[w] == RollingQueueLineData.BlockPosition.start)
                {
                    builder.Append("/");
                }
                else if (lineData.positionInBlock[w] == RollingQueueLineData.BlockPosition.solo)
                {
                    builder.Append("{");
                }
            }
            builder.AppendFormat("{0} : {1}\n", lineData.OriginalCode, lineData.UID);
        }
        debugView = builder.ToString();
    }
}
