/// <summary>
/// Stores a function's name, signature, flags and source text; BracedFunctionCode converts indented
/// text to braced form with width 4 when IsIndentedCode is set, and setting it stores the text as
/// braced. CleanFunctionName turns parentheses into spaces and uppercases, so "Go(x)" becomes "GO X
/// ".
/// </summary>
[System.Serializable]
public class FunctionData
{
    public string Name;
    public string[] ParametersSigniture;
    public bool OnlyInEditor;
    public bool HiddenInList;

    [UnityEngine.SerializeField]
    [UnityEngine.Multiline(8)]
    string Function;
    public bool IsIndentedCode;
    public bool UseInGame = true;
    public bool Editable = true;
    public string CleanName { get { return CleanFunctionName(Name); } }
    public string BracedFunctionCode { get {
            return IsIndentedCode ? FormattedText.GetBracedCodeFromIndented(Function, 4)
                                  : Function;
        }
        set
        {
            Function = value;
            IsIndentedCode = false;
        }
    }
    public static string CleanFunctionName(string raw)
    {
        return raw.Replace("(", " ").Replace(")", " ").ToUpper();
    }
}
