/*
 * An editor harness that runs testFunction through every compile stage and exposes each stage's
 * output as an inspector field. Indented input is first turned into braced code with an indent
 * width of 4. The formatted result is rebuilt from the expanded lines. A compile error is logged
 * and leaves formattedFunction null.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
[ExecuteInEditMode]
public class WhaleCodeTest : MonoBehaviour
{
    public bool testFunctionIsIndentedCode;
    [Multiline(18)]
    public string testFunction;
    public bool formatOnEnter;

    public List<string> bracesIsolatedLines;
    public List<string> expandedLines;
    [Multiline(24)]
    public string formattedFunction;

    public CodeBlock blockedCode;
    public List<MachineInstruction> rawMachineCode;
    public List<MachineInstruction> optimisedMachineCode;

    public bool executeInEditMode;
    public bool executeOnce;

    // Update is called once per frame
    void Update()
    {
        
        // ExecuteInEditMode makes Update run in the editor. With executeInEditMode, the harness
        // recompiles on every editor frame while the game is not playing. executeOnce is cleared
        // after a single run, so it works as a one-shot trigger.
        if (executeOnce || (!Application.isPlaying && executeInEditMode))
        {
            DoTestFormat();
            executeOnce = false;
            if (formatOnEnter && formattedFunction != null)
            {
                // Replaces the input with its formatted output, so the next run formats already
                // formatted text. Code that did not compile has no output and stays as typed.
                testFunction = formattedFunction;
            }
        }
    }

    [ContextMenu("Get All Compile Steps")]
    [Button("Recompile"), PropertyOrder(-1)]

    void DoTestFormat()
    {
        // Clearing the output first means a failed compile leaves no stale text for formatOnEnter
        // to copy back.
        formattedFunction = null;
        try
        {
            WhaleCodeCompiler.GetAllStepsOfCompilation(testFunctionIsIndentedCode ? FormattedText.GetBracedCodeFromIndented(testFunction, 4) : testFunction
                    , out bracesIsolatedLines
                    , out expandedLines
                    , out blockedCode
                    , out rawMachineCode
                    , out optimisedMachineCode
                    );
            formattedFunction = WhaleCodeCompiler.GetFormattedFunction(expandedLines, 4);
        }
        catch (WhaleCodeCompilerException e)
        {
            Debug.LogError("Code did not compile at line" + e.LineNumber + e.Message);
        }
    }
}
