using System;

/// <summary>
/// One piece of a tokenised line. tokenOrigText is the text as typed, tokenStringData the
/// upper-cased text with single spaces used for lookups, and tokenEnumData the keyword's enum
/// value (ControlFlowType, Comparitor, BodyPart or WhaleNonBodyAction) cast to int, else 0.
/// </summary>
[Serializable]
public class Token {
	public TokenType tokenType;
	public int tokenEnumData;
	public string tokenStringData;
	public string tokenOrigText;
}
