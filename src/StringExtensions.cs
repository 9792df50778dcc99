using System.Text;

public static class StringExtensions
{
	/// <summary>
	/// The form in which conversation wordings are matched: lower case, only letters, digits and
	/// single spaces, so "  How are you?\r" becomes "how are you".
	/// </summary>
	public static string CleanConversationCodeVariation(this string text)
	{
		StringBuilder builder = new StringBuilder();
		foreach (char c in text.ToLower())
		{
			if (char.IsLetterOrDigit(c))
			{
				builder.Append(c);
			}
			else if (char.IsWhiteSpace(c) && builder.Length > 0 && builder[builder.Length - 1] != ' ')
			{
				builder.Append(' ');
			}
		}
		return builder.ToString().TrimEnd();
	}
}
