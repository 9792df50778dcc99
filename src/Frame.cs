/*
 * One call's execution state: the compiled function it runs plus a stack of variable scopes, each
 * a dictionary keyed by upper-cased name. Scopes are pushed and popped around nested blocks;
 * writes go to the innermost scope, and lookups search from innermost to outermost, so inner names
 * shadow outer ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Frame
{
    public CompiledFunction Function;
    private List<Dictionary<string, Variable>> Variables = new List<Dictionary<string, Variable>>();
    
    /// <summary>
    /// The first scope is pushed here so SetVariable and GetVariable have a scope from the start.
    /// </summary>
    public Frame(CompiledFunction func)
    {
        Function = func;
        Variables = new List<Dictionary<string, Variable>>();

        PushScope();
    }

    /// <summary>
    /// Used only by GetDeepCopy, which fills every field itself, so no scope is pushed here.
    /// </summary>
    private Frame()
    {

    }

    [Obsolete]
    public Frame GetDeepCopy()
    {
        Frame frame = new Frame();
        frame.Function = Function.GetDeepCopy();

        frame.Variables = new List<Dictionary<string, Variable>>();
        // New dictionaries are built per scope, but the Variable objects themselves are shared
        // between the two frames.
        foreach (Dictionary<string, Variable> scope in Variables)
        {
            Dictionary<string, Variable> copiedScope = new Dictionary<string, Variable>();
            foreach (KeyValuePair<string, Variable> kvp in scope)
            {
                copiedScope[kvp.Key] = kvp.Value;
            }
            frame.Variables.Add(copiedScope);
        }

        return frame;
    }

    public void PushScope()
    {
        Variables.Add(new Dictionary<string, Variable>());
    }

    /// <summary>
    /// Expects at least one scope on the stack; with none, RemoveAt(-1) throws.
    /// </summary>
    public void PopScope()
    {
        Variables.RemoveAt(Variables.Count - 1);
    }

    public void SetVariable(string name, Variable variable)
    {
        Variables[Variables.Count - 1][name.ToUpper()] = variable;
    }

    public void GotoEndOfFunction()
    {
        Function.ClearAllStopChecks();
        Function.JumpToEnd();
        // Leaves no scopes at all, so PushScope must run before SetVariable or PopScope is used on
        // this frame again.
        Variables.Clear();
    }

    public Variable GetVariable(TokenisedString tokeniser)
    {
        // The token is only peeked; it is consumed only when a scope holds the name, so on a miss
        // the caller can try other variable sources with the tokeniser unchanged.
        string vName = tokeniser.PeekTokens(1);
        for (int i = Variables.Count - 1; i >= 0; i--)
        {
            Variable v;
            if (Variables[i].TryGetValue(vName.ToUpper(), out v))
            {
                tokeniser.TakeTokens(1);
                return v;
            }
        }

        return null;
    }
}
