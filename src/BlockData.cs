/*
 * Classifies a compiled line into a block kind and keeps blocks on one static stack that every
 * caller shares. A BlockData whose first token is flow control takes its kind from that token, and
 * any other line stays BlockType.other. BlockStack raises OnPushBlock after the push and
 * OnPopBlock after the pop, passing the block concerned, so listeners see it already added or
 * already removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlockData
{
    public BlockType type = BlockType.other;
    public string additionalText;
    public RollingQueueLineData lineData;

    public BlockData(RollingQueueLineData lineData)
    {
        this.lineData = lineData;

        if(lineData.FirstTokenType == TokenType.FlowControl)
        {
            // If, ElseIf and Else all map to ifStatement, so their type alone can't tell them
            // apart; only lineData keeps the difference.
            switch((ControlFlowType)lineData.compileTokens[0].tokenEnumData)
            {
                case ControlFlowType.Do: type = BlockType.doThings; break;
                case ControlFlowType.If: type = BlockType.ifStatement; break;
                case ControlFlowType.ElseIf: type = BlockType.ifStatement; break;
                case ControlFlowType.Else: type = BlockType.ifStatement; break;
                case ControlFlowType.Loop: type = BlockType.loop; break;
                case ControlFlowType.While: type = BlockType.whileLoop; break;
                default: type = BlockType.other; break;
            }
        }
    }

    public void AddText(string s)
    {
        additionalText = s;
    }
}

public static class BlockStack
{
    static Stack<BlockData> blockDatas = new Stack<BlockData>();

    public static System.Action<BlockData> OnPushBlock;
    public static System.Action<BlockData> OnPopBlock;

    public static int Count => blockDatas.Count;

    public static void Push(BlockData data)
    {
        blockDatas.Push(data);

        if(OnPushBlock != null)
            OnPushBlock(data);
    }

    /// <summary>
    /// On an empty stack, Stack.Pop throws InvalidOperationException before any listener runs.
    /// </summary>
    public static void Pop()
    {
        var data = blockDatas.Pop();

        if(OnPopBlock != null)
            OnPopBlock(data);
    }

    public static BlockData Peek() 
    {
        return blockDatas.Peek();
    }
}
