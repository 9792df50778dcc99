/*
 * Holds one queued code line, tokenised when it is built, with its call depth, block depth,
 * matched UID, group rootID and per-level bracket positions. Properties classify the line by its
 * first token, and two methods rebuild display text from the tokens, optionally with current
 * variable values.
 */
using System.Collections.Generic;

/// <summary>
/// Visible rolling queue data
/// what it contains:
/// the compile tokens, 
/// the formatted contents of one line,
/// </summary>
public class RollingQueueLineData
{
    string code;
    public int stackDepth;
    public int blockDepth;
    public string UID;
    public int rootID;
    /// <summary>
    /// Has blockDepth+1 entries; index d is the line's place in its block at depth d, and
    /// PostProcessQueue fills it only for queue commands.
    /// </summary>
    public BlockPosition[] positionInBlock;
    public List<Token> compileTokens;

    public enum BlockPosition
    {
        undefined,
        start,
        mid,
        end,
        solo
    }

    public RollingQueueLineData(string code, int stackDepth, int blockDepth, string UID, int rootID)
    {
        this.code = code;
        compileTokens = new List<Token>(Tokeniser.TokeniseLine(code, Tokeniser.TokeniserOptions.None));
        this.stackDepth = stackDepth;
        this.blockDepth = blockDepth;
        this.UID = UID;
        this.rootID = rootID;
        positionInBlock = new BlockPosition[blockDepth + 1];
    }
    public TokenType FirstTokenType
    {
        get
        {
            return HasCode ? compileTokens[0].tokenType : TokenType.Undefined;
        }
    }
    public bool HasCode
    {
        get
        {
            // False for a missing or empty token list, or for a line whose first token is a line
            // end.
            return compileTokens != null && compileTokens.Count > 0 && compileTokens[0].tokenType != TokenType.LineEnd;
        }
    }

    public string OriginalCode
    {
        get
        {
            return code;
        }
    }

    public bool IsQueueCommand
    {
        get
        {
            return FirstTokenType == TokenType.BodyPart || FirstTokenType == TokenType.Wait || FirstTokenType == TokenType.NonBodyAction;
        }
    }

    /// <summary>
    /// For a variable token, it looks the name up silently. Simple hints keep the source text,
    /// while FromStack and InGameVariable hints show the formatted value followed by the name in
    /// brackets. In lines of four or more tokens, a variable at index 1 or 3 takes its context from
    /// the variable at the other index; otherwise a variable at index 1 after a body part uses
    /// Position. Every token is followed by one space, so the result ends with a space.
    /// </summary>
    public string GetEvaluatedCode()
    {
        string evalCode = string.Empty;
        for (int i = 0; i < compileTokens.Count; i++)
        {
            var thisToken = compileTokens[i];

            if (thisToken.tokenType == TokenType.Variable)
            {
                var variable = WhalePlayer.PlayerInstance.Mind.GetVariableSilentWithString(thisToken.tokenStringData);
                
                var context = Variable.Context.Undefined;
                if (compileTokens.Count >= 4 && (i == 1 || i == 3))
                {
                    var contextVariable = WhalePlayer.PlayerInstance.Mind.GetVariableSilentWithString(compileTokens[i == 1 ? 3 : 1].tokenStringData);
                    if (contextVariable != null)
                    {
                        context = contextVariable.ValueContext;
                    }
                }
                else if(i == 1 && compileTokens[0].tokenType == TokenType.BodyPart)
                {
                    context = Variable.Context.Position;
                }

                if (variable != null)
                {
                    switch (variable.FormatHint)
                    {
                        case Variable.FormattingHint.Simple:
                        evalCode += thisToken.tokenOrigText;
                        break;
                        case Variable.FormattingHint.FromStack:
                        case Variable.FormattingHint.InGameVariable:
                        string varOutputText = context != Variable.Context.Undefined ?
                            variable.FormattedString(context) :
                            variable.FormattedString(Variable.Context.Anything);
                        evalCode += varOutputText;
                        evalCode += "[" + thisToken.tokenOrigText + "]";
                        break;
                    }
                }
                else
                {
                    evalCode += thisToken.tokenOrigText;
                }
            }
            else
            {
                evalCode += thisToken.tokenOrigText;
            }
            evalCode += " ";
        }
        return evalCode;
    }

    /// <summary>
    /// Joins each token's source text with a trailing space, with no variable lookup.
    /// </summary>
    public string GetUnevaluatedCode()
    {
        string evalCode = string.Empty;
        foreach (var token in compileTokens)
        {
            evalCode += token.tokenOrigText;
            evalCode += " ";
        }
        return evalCode;
    }

}
