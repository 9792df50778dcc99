/*
 * Mirrors the interpreter's run as one flat list of code lines and tracks the current line in that
 * list. AddExpand turns each queued function into entries: a call to a known function is followed
 * by its compiled body, one stack level deeper, and braces become block depth instead of entries.
 * ParseInstruction matches the interpreter's current line to an entry and moves
 * queueExecutionPointer, and CheckBlockDepth keeps BlockStack in step with the depth.
 * MoveToNextCommand then fills a five-slot visible window from the pointer. CleanRecent runs when
 * the top-level call ends, and ClearAll resets everything.
 */
using System.Collections.Generic;

/** Logic side of rolling queue. It refers extensively to the line position inside the lines, rather
than the code line in the code program. */
public class RollingQueue
{
    public static System.Action<BlockData> OnEnterBlock;
    public static System.Action OnExitBlock;
    /// <summary>
    /// Limits how deep AddExpand inlines nested calls, and also gives the window length used by
    /// RollQueue and MoveToNextCommand; the constructor builds the window with 5 slots, so the two
    /// must stay equal.
    /// </summary>
    public static readonly int MAX_STACK_DEPTH = 5;
    public List<RollingQueueLineData> entireQueue { get; private set; }
    /// <summary>
    /// Index in entireQueue of the line last matched to the interpreter; it only moves forward or
    /// back through ParseInstruction and ClearFromQueue.
    /// </summary>
    public int queueExecutionPointer { get; private set; }
    /// <summary>
    /// Five-slot display window; MoveToNextCommand writes from slot 2, so after a roll slots 0 and
    /// 1 hold lines shown earlier.
    /// </summary>
    RollingQueueLineData[] visibleQueue;
    /// <summary>
    /// Set whenever an entry is added, so PostProcessQueue runs once per public AddExpand call
    /// rather than once per line.
    /// </summary>
    bool isQueueDirty;
    /// <summary>
    /// lineNumber and stackUniqueID hold the last instruction seen, so repeated pointer events for
    /// the same line are ignored.
    /// </summary>
    int lineNumber;
    int stackUniqueID;
    int stackDepth;
    int blockDepth;
    /// <summary>
    /// Key of the current instruction built by CreateQueueID; it is stamped on matched entries so
    /// later visits find them again.
    /// </summary>
    string queueUID;
    /// <summary>
    /// rootID of the command that MoveToNextCommand last showed; CleanRecent removes every entry
    /// with this root.
    /// </summary>
    int rootID;
    /// <summary>
    /// Block depth and queue index at which BlockStack was last pushed or popped; CheckBlockDepth
    /// compares against both.
    /// </summary>
    int depthOfLastDepthChange;
    int indexOfLastDepthChange;
    public RollingQueue()
    {
        visibleQueue = new RollingQueueLineData[5];
        entireQueue = new List<RollingQueueLineData>();
    }

    public void CleanRecent()
    {
        // The top-level call has ended, so no line is still running: its open blocks are popped.
        queueUID = string.Empty;
        // Runs before the removal because it reads entireQueue at indices that ClearFromQueue
        // shifts.
        CheckBlockDepth();
        // Drops the whole expansion of the last shown command and pulls the pointer back by the
        // number of entries removed before it.
        ClearFromQueue(rootID);
    }

    /// <summary>
    /// Skips blank lines and expands the rest, then recomputes bracket positions once if anything
    /// was stored.
    /// </summary>
    public void AddExpand(List<string> formattedFunctionLines)
    {
        foreach (var line in formattedFunctionLines)
        {
            if (line.Trim() != string.Empty)
            {
                AddExpand(line);
            }
        }
        if (isQueueDirty)
        {
            PostProcessQueue();
            isQueueDirty = false;
        }
    }
    void AddExpand(string behaviour)
    {
        // Top-level lines start at stack depth 0, block depth 0, with no UID and rootID 0, so
        // AddExpand assigns them a root.
        AddExpand(new RollingQueueLineData(behaviour, 0, 0, string.Empty, 0));
    }
    /// <summary>
    /// Returns the block-depth change a line causes: +1 for a block start, -1 for a block end, 0
    /// otherwise. Lines deeper than MAX_STACK_DEPTH or without code are dropped, and brace lines
    /// are never stored. Example: a body "a", "{", "b", "}" under a call at depth 0 stores a at
    /// depth 0 and b at depth 1.
    /// </summary>
    int AddExpand(RollingQueueLineData lineData)
    {
        if (lineData.stackDepth > MAX_STACK_DEPTH)
        {
            return 0;
        }
        if (!lineData.HasCode)
        {
            return 0;
        }
        if (lineData.FirstTokenType == TokenType.BlockStart)
        {
            return 1;
        }
        if (lineData.FirstTokenType == TokenType.BlockEnd)
        {
            return -1;
        }
        
        entireQueue.Add(lineData);
        isQueueDirty = true;
        // If the trimmed line names a function BehaviourMemory can load, its body is compiled and
        // inlined right after this line.
        var data = BehaviourMemory.LoadFunction(lineData.OriginalCode.Trim());
        if (data != null)//has sub params or is a reserved code
        {
            var comp = new CompiledFunction(data, string.Empty, false);
            // Only an unrooted line takes the compiled function's UniqueID; nested lines inherit
            // the parent's rootID, so the whole expansion shares one root and is removed together.
            if (lineData.rootID == 0)
            {
                lineData.rootID = comp.UniqueID;
            }
            // Depth inside the body starts at the call line's depth and accumulates the +1 or -1
            // returned for each brace.
            int blockDepth = lineData.blockDepth;
            foreach (var line in comp.FormattedFunctionLines)
            {
                var i = AddExpand(new RollingQueueLineData(line, lineData.stackDepth + 1, blockDepth, string.Empty, lineData.rootID));
                blockDepth += i;
            }
        }
        // A plain line that was not expanded gets a random hash-based root, so each such top-level
        // line is its own group.
        if (lineData.rootID == 0)
        {
            lineData.rootID = System.Guid.NewGuid().GetHashCode();
        }

        return 0;
    }
    /// <summary>
    /// Walks backwards so RemoveAt never shifts an index not yet visited. It counts removals at or
    /// before the pointer and before the last depth-change index, so both keep pointing at the same
    /// surviving entry. Example: pointer 4 with entries 1 and 3 removed gives pointer 2; the clamp
    /// keeps the results at zero or above.
    /// </summary>
    void ClearFromQueue(int rootIDToClear)
    {
        int cleared = 0;
        int clearedFromIndex = 0;
        for (int i = entireQueue.Count - 1; i >= 0; i--)
        {
            if (entireQueue[i].rootID == rootIDToClear)
            {
                entireQueue.RemoveAt(i);
                if (i <= queueExecutionPointer)
                {
                    cleared++;
                }
                if(i <= indexOfLastDepthChange)
                {
                    clearedFromIndex++;
                }
            }
        }
        queueExecutionPointer = UnityEngine.Mathf.Clamp(queueExecutionPointer - cleared, 0, int.MaxValue);
        indexOfLastDepthChange = UnityEngine.Mathf.Clamp(indexOfLastDepthChange - clearedFromIndex, 0, int.MaxValue);
    }
    /// <summary>
    /// Only queue commands (body part, wait, non-body action) take part. For each level d from 0 to
    /// the deepest depth, every command at depth d or more gets positionInBlock[d], based on
    /// whether its neighbours in the command list also reach d. Example: depths 0,1,1,0 give start,
    /// mid, mid, end at level 0 and start, end for the middle two at level 1.
    /// </summary>
    void PostProcessQueue()
    {
        var miniQueue = new List<RollingQueueLineData>();
        int maxBlockDepth = 0;
        for (int i = 0; i < entireQueue.Count; i++)
        {
            if (entireQueue[i].IsQueueCommand)
            {
                miniQueue.Add(entireQueue[i]);
            }
            maxBlockDepth = UnityEngine.Mathf.Max(maxBlockDepth, entireQueue[i].blockDepth);
        }
        for (int blockDepth = 0; blockDepth < maxBlockDepth + 1; blockDepth++)
        {
            for (int i = 0; i < miniQueue.Count; i++)
            {
                // Commands shallower than d have no bracket at this level and break neighbour
                // runs, because the checks below use "at least d".
                if (miniQueue[i].blockDepth < blockDepth)
                {
                    continue;
                }
                bool previousIsSameDepth = (i - 1 < 0) ? false : (miniQueue[i - 1].blockDepth >= blockDepth);
                bool nextIsSameDepth = (i + 1 > miniQueue.Count - 1) ? false : (miniQueue[i + 1].blockDepth >= blockDepth);
                if (previousIsSameDepth && nextIsSameDepth)
                {
                    miniQueue[i].positionInBlock[blockDepth] = RollingQueueLineData.BlockPosition.mid;
                }
                else if (previousIsSameDepth && !nextIsSameDepth)
                {
                    miniQueue[i].positionInBlock[blockDepth] = RollingQueueLineData.BlockPosition.end;
                }
                else if (!previousIsSameDepth && nextIsSameDepth)
                {
                    miniQueue[i].positionInBlock[blockDepth] = RollingQueueLineData.BlockPosition.start;
                }
                else if (!previousIsSameDepth && !nextIsSameDepth)
                {
                    miniQueue[i].positionInBlock[blockDepth] = RollingQueueLineData.BlockPosition.solo;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns true only when the current instruction is newly matched to an entry. It returns
    /// false for an empty stack, for a line number of -1, or for the same line and function seen
    /// last time. It reads the frame at index 0 for the current function.
    /// </summary>
    public bool ParseInstruction(List<CompiledFunction> queue, List<Frame> stack)
    {
        if (stack.Count == 0)
        {
            return false;
        }

        if (stack[0].Function.LastFetchedMachineInstructionLineNumber == -1)
        {
            return false;
        }

        if (stack[0].Function.LastFetchedMachineInstructionLineNumber == lineNumber && stack[0].Function.UniqueID == stackUniqueID)
        {
            return false;
        }

        lineNumber = stack[0].Function.LastFetchedMachineInstructionLineNumber;
        stackUniqueID = stack[0].Function.UniqueID;
        stackDepth = stack.Count - 1;
        queueUID = CreateQueueID(stackUniqueID, lineNumber);
        blockDepth = GetCurrentBlockDepth(stack);

        var codeLines = stack[0].Function.FormattedFunctionLines;
        bool foundCommand = false;
        if (!foundCommand)
        {
            // First looks at entries up to the pointer for one already stamped with this key, e.g.
            // a line revisited by a loop; with no break, the last match wins.
            for (int i = 0; i < queueExecutionPointer + 1 && i < entireQueue.Count; i++)
            {
                if (entireQueue[i].UID == queueUID)
                {
                    queueExecutionPointer = i;
                    foundCommand = true;
                }
            }
        }
        if(!foundCommand)
        {
            // Otherwise it takes the first entry after the pointer whose trimmed code and block
            // depth equal the current line's, or starts from 0 while the pointer is 0 so the first
            // entry can match.
            for (int i = (queueExecutionPointer == 0) ? 0 : queueExecutionPointer+1; i < entireQueue.Count; i++)
            {
                if(codeLines[lineNumber].Trim() == entireQueue[i].OriginalCode.Trim() && blockDepth == entireQueue[i].blockDepth)
                {
                    entireQueue[i].UID = queueUID;
                    queueExecutionPointer = i;
                    foundCommand = true;
                    break;
                }
            }
        }
        // Block tracking only changes when the pointer has actually moved to a matched entry.
        if (foundCommand)
        {
            CheckBlockDepth();
        }
        return foundCommand;
    }
    /// <summary>
    /// When the depth is deeper than at the last change and the pointer has passed that index, it
    /// pushes a block for the line that opens it, unless that line is already on top. When the
    /// depth is shallower, it pops up to the difference in levels, stopping early if the top
    /// block's line is the current instruction.
    /// </summary>
    void CheckBlockDepth()
    {
        if (depthOfLastDepthChange < blockDepth && queueExecutionPointer > indexOfLastDepthChange)
        {
            var lineData = GetCurrentBlockLine();
            if(BlockStack.Count > 0 && lineData.UID == BlockStack.Peek().lineData.UID)
            {
                return;
            }

            var block = new BlockData(lineData);
            // For doThings and loop blocks, it scans forward to the first line shallower than the
            // block; if that line is a Loop flow-control statement, its text is added to the
            // block.
            if (block.type == BlockType.doThings || block.type == BlockType.loop)
            {
                for (int i = queueExecutionPointer; i < entireQueue.Count; i++)
                {
                    if (entireQueue[i].blockDepth < blockDepth)
                    {
                        if(entireQueue[i].FirstTokenType == TokenType.FlowControl && entireQueue[i].compileTokens[0].tokenEnumData == (int)ControlFlowType.Loop){
                            block.AddText(entireQueue[i].OriginalCode);
                        }
                        break;
                    }
                }
            }
            BlockStack.Push(block);

            indexOfLastDepthChange = queueExecutionPointer;
            depthOfLastDepthChange = blockDepth;
        }
        else if (blockDepth < depthOfLastDepthChange)
        {
            // Counts pops as a negative number, so depthOfLastDepthChange falls by exactly the
            // levels popped; e.g. last 2 and current 0 with two pops gives -2, and the depth
            // becomes 0.
            int newDepthOfLastChange = 0;
            for (int i = 0; i < depthOfLastDepthChange - blockDepth; i++)
            {
                if (BlockStack.Count > 0 && queueUID == BlockStack.Peek().lineData.UID)
                {
                    break;
                }

                BlockStack.Pop();
                newDepthOfLastChange--;
            }
            if (newDepthOfLastChange != 0)
            {
                indexOfLastDepthChange = queueExecutionPointer;
                depthOfLastDepthChange += newDepthOfLastChange;
            }
        }
    }
    /// <summary>
    /// Returns the nearest earlier entry shallower than the pointer's entry, which is the line just
    /// above the current block, or null if there is none.
    /// </summary>
    RollingQueueLineData GetCurrentBlockLine()
    {
        for (int i = queueExecutionPointer - 1; i >= 0; i--)
        {
            if (entireQueue[i].blockDepth < entireQueue[queueExecutionPointer].blockDepth)
            {
                return entireQueue[i];
            }
        }
        return null;
    }
    int GetCurrentBlockDepth(List<Frame> stack)
    {
        int blockDepth = 0;
        for (int i = 0; i < stack.Count; i++)
        {
            var function = stack[i].Function;
            for (int w= 0; w <= function.LastFetchedMachineInstructionLineNumber; w++)
            {
                string codeLine = function.FormattedFunctionLines[w];

                codeLine = codeLine.Trim();
                if (codeLine == "{")
                {
                    blockDepth++;
                }
                else if (codeLine == "}")
                {
                    blockDepth--;
                }
            }
        }
        return blockDepth;
    }
    //UI
    public RollingQueueLineData[] MoveToNextCommand()
    {
        // Returns null, so nothing is stepped, when the pointer is past the end or its entry is
        // not a queue command.
        if(entireQueue.Count <= queueExecutionPointer)
        {
            return null;
        }
        if (!entireQueue[queueExecutionPointer].IsQueueCommand)
        {
            return null;
        }

        // Remembered so CleanRecent can later drop this command's whole group.
        rootID = entireQueue[queueExecutionPointer].rootID;
        RollQueue();
        // Slot 2 is the centre of the five-slot window. Following commands at the same depth fill
        // slots 3 and 4, and the loop stops at the first depth change.
        int visibleQueueIndex = 2;
        int currentBlockDepth = entireQueue[queueExecutionPointer].blockDepth;
        for (int i = queueExecutionPointer; i < entireQueue.Count; i++)
        {
            if (entireQueue[i].blockDepth != currentBlockDepth)
            {
                break;
            }
            if (entireQueue[i].IsQueueCommand)
            {
                visibleQueue[visibleQueueIndex] = entireQueue[i];
                visibleQueueIndex++;
                if (visibleQueueIndex > RollingQueue.MAX_STACK_DEPTH -1)
                {
                    break;
                }
            }
        }
        return visibleQueue;
    }
    /// <summary>
    /// Shifts every slot down by one, dropping slot 0 and emptying the last. It returns the same
    /// array instance, so holders of it see later writes too.
    /// </summary>
    public RollingQueueLineData[] RollQueue()
    {
        for (int i = 0; i < RollingQueue.MAX_STACK_DEPTH - 1; i++)
        {
            visibleQueue[i] = visibleQueue[i + 1];
        }
        visibleQueue[RollingQueue.MAX_STACK_DEPTH - 1] = null;
        return visibleQueue;
    }
    /// <summary>
    /// Restores the constructor state, empties BlockStack, and returns the emptied window so the
    /// display can show an empty queue.
    /// </summary>
    public RollingQueueLineData[] ClearAll() 
    {
        entireQueue.Clear();
        queueExecutionPointer = 0;
        lineNumber = 0;
        stackUniqueID = 0;
        stackDepth = 0;
        blockDepth = 0;
        queueUID = string.Empty;
        rootID = 0;
        depthOfLastDepthChange = 0;
        indexOfLastDepthChange = 0;
        while (BlockStack.Count > 0) BlockStack.Pop();
        for (int i = 0; i < visibleQueue.Length; i++)
        {
            visibleQueue[i] = null;
        }
        return visibleQueue;
    }

    private string CreateQueueID(int UID, int lineNum)
    {
        return UID.ToString("00000000") + lineNum.ToString("00000000");
    }
}
