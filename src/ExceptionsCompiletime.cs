/*
 * Exceptions the whale-code interpreter raises when a script cannot run, each carrying a
 * player-readable NiceMessage as well as the technical Exception message. Subclasses keep the
 * offending name, and for context errors the expected context, so that NiceMessage can name them.
 */
using UnityEngine;

/// <summary>
/// Subclasses must supply NiceMessage, the text meant for the player; the constructor's message
/// goes to Exception.Message.
/// </summary>
public abstract class WhaleCodeExecutionException : System.Exception
{
    public abstract string NiceMessage { get; }

    public WhaleCodeExecutionException(string message) : base(message)
    {

    }
}

public class VariableNotFoundException : WhaleCodeExecutionException
{
    public VariableNotFoundException(string message, string variableName) : base(message)
    {
        VariableName = variableName;
    }
    public string VariableName { get; set; }

    public override string NiceMessage
    {
        get
        {
            return "I don't know what \"" + VariableName + "\" is";
        }
    }
}

public class FunctionNotFoundException : WhaleCodeExecutionException
{
    public FunctionNotFoundException(string message, string functionName) : base(message)
    {
        FunctionName = functionName;
    }
    public string FunctionName { get; set; }

    public override string NiceMessage
    {
        get
        {
            return "I don't know a behaviour called \"" + FunctionName + "\"";
        }
    }
}

public class InvalidContextException : WhaleCodeExecutionException
{
    public InvalidContextException(string message, string variableName, Variable.Context expectedContext) : base(message)
    {
        VariableName = variableName;
        ExpectedContext = expectedContext;
    }

    public string VariableName { get; set; }

    public Variable.Context ExpectedContext { get; set; }

    public override string NiceMessage
    {
        get
        {
            // ExpectedContext is concatenated through the enum's ToString, so the player sees the
            // member name.
            return "It doesn't make sense to use \"" + VariableName + "\" here, it should be a " + ExpectedContext;
        }
    }
}
