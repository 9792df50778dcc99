/*
 * Mirrors the interpreter's call stack as a column of minimap drawers, one per frame, driven by
 * events from the player's WhaleCodeInterpreter. Each stack handler first drops the stack's last
 * frame, so a one-frame stack never gets a drawer. Entering a function queues a redraw for
 * LateUpdate, exiting trims drawers whose frames are gone, and pointer changes move each drawer's
 * current line. The drawers and drawnStack lists stay parallel: index i in each belongs to the
 * same frame.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MiniMapHookupper : MonoBehaviour
{
    [Header("References")]
    public Transform drawerParent;
    public Transform positionParent;

    [Header("Assets")]
    public MiniMapTextureOptions textureOptions;
    public GameObject drawerPrefab;

    /// <summary>
    /// Inspector-only counters of redraw passes, drawers created and drawers removed.
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly] public int redrawCount;
    [Sirenix.OdinInspector.ReadOnly] public int mapDrawCount;
    [Sirenix.OdinInspector.ReadOnly] public int mapsCleaned;

    WhaleCodeInterpreter whaleMind;

    List<MiniMapDrawer> drawers;

    List<Frame> redrawStack;
    List<Frame> drawnStack;

    bool _expanded = true;

    private void Start()
    {
        whaleMind = WhalePlayer.PlayerInstance.Mind;

        whaleMind.OnFunctionQueued += Whale_OnFunctionQueued;
        whaleMind.OnFunctionEntered += Whale_OnFunctionEntered;
        whaleMind.OnFunctionExited += Whale_OnFunctionExited;
        whaleMind.OnFunctionInstructionPointerChange += Whale_OnFunctionInstructionPointerChange;
        whaleMind.OnClearAllCommands += Whale_OnClearAllCommands;

        drawers = new List<MiniMapDrawer>();
        drawnStack = new List<Frame>();
    }

    public bool Expanded
    {
        get => _expanded;
        set
        {
            _expanded = value;
            var cg = GetComponent<CanvasGroup>();
            // Kills any running fade first so that quick toggles don't leave two tweens driving
            // the alpha.
            cg.DOKill();
            cg.DOFade(_expanded ? 1 : 0, 1.2f);
        }
    }

    private void Whale_OnFunctionQueued(List<CompiledFunction> queue, List<Frame> stack)
    {
    }

    private void Whale_OnFunctionEntered(List<CompiledFunction> queue, List<Frame> stack)
    {
        // Only a stack of two or more frames leaves anything once the last frame is dropped.
        if(stack.Count > 1)
            RedrawOnceAFrame(MakeShortStack(stack));
    }

    private void Whale_OnFunctionInstructionPointerChange(List<CompiledFunction> queue, List<Frame> stack)
    {
        if (stack.Count > 1)
            UpdatePointers(MakeShortStack(stack));
    }

    private void Whale_OnFunctionExited(List<CompiledFunction> queue, List<Frame> stack)
    {
        // When at most one frame remains, every drawer is cleared.
        if(stack.Count > 1)
            CleanDrawers(MakeShortStack(stack));
        else
            ClearDrawers();
    }

    private void Whale_OnClearAllCommands()
    {
        ClearDrawers();
    }

    /// <summary>
    /// Copies every frame except the last one: frames A, B, C give A, B.
    /// </summary>
    List<Frame> MakeShortStack(List<Frame> stack)
    {
        var frames = new List<Frame>();

        for(int i = 0; i < stack.Count - 1; i++)
        {
            frames.Add(stack[i]);
        }

        return frames;
    }

    private void LateUpdate()
    {
        if(redrawStack != null)
        {
            RedrawDrawers(redrawStack);
            redrawStack = null;
        }
    }

    /// <summary>
    /// Only the last stack queued in a frame is drawn, in LateUpdate, so several entries within one
    /// frame cause a single redraw.
    /// </summary>
    void RedrawOnceAFrame(List<Frame> stack)
    {
        redrawStack = stack;
    }

    void RedrawDrawers(List<Frame> stack)
    {
        redrawCount++;

        var count = 0;

        // Adds drawers only for frames beyond those already drawn. It takes them from the start of
        // the stack and inserts each at the same index, so 2 drawn and 4 in the stack adds
        // stack[0] and stack[1] at indexes 0 and 1. This relies on new frames appearing at the
        // front of the list.
        while (drawnStack.Count < stack.Count)
        {
            mapDrawCount++;

            var frame = stack[count];
            var drawer = Instantiate(drawerPrefab, drawerParent).GetComponent<MiniMapDrawer>();
            drawers.Insert(count, drawer);
            // Puts stack[0]'s drawer last among the siblings, stack[1]'s just before it, and so
            // on.
            drawer.transform.SetSiblingIndex(drawer.transform.parent.childCount - 1 - count);

            drawer.Draw(
                frame.Function.functionName,
                (frame.Function.parameterInputs.Length > 0) ? frame.Function.parameterInputs[0] : string.Empty,
                new MiniMapTexture(new MiniMapData(frame.Function.FormattedFunctionLines), textureOptions, frame.Function.LastFetchedMachineInstructionLineNumber),
                positionParent);

            drawnStack.Insert(count, frame);
            count++;
        }

        UpdatePointers(stack);
    }

    void CleanDrawers(List<Frame> stack)
    {
        if (stack.Count == 0)
        {
            ClearDrawers();
            return;
        }

        // Stacks aren't always the same size as we add a frame on this next frame, so we don't necessarily want to direcrlt manipulate them
        while (drawnStack.Count > 0 && stack[0] != drawnStack[0])
        {
            mapsCleaned++;
            drawers[0].DestroyMe();
            drawers.Remove(drawers[0]);
            drawnStack.Remove(drawnStack[0]);
        }
    }

    void ClearDrawers()
    {
        foreach(var drawer in drawers)
        {
            drawer.DestroyMe();
        }

        drawers.Clear();
        drawnStack.Clear();
    }

    void UpdatePointers(List<Frame> stack)
    {
        // Goes only as far as both lists reach, and skips frames whose line number is negative.
        for (int i = 0; i < stack.Count && i < drawers.Count; i++)
        {
            var drawer = drawers[i];
            var frame = stack[i];

            if (frame.Function.LastFetchedMachineInstructionLineNumber >= 0)
                drawer.SetCurrentLine(frame.Function.LastFetchedMachineInstructionLineNumber);
        }
    }
}
