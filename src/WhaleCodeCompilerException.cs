/*
 * Exception carrying a message plus a line number and a character position; the character position
 * defaults to zero.
 */
using System;

public class WhaleCodeCompilerException : Exception
{
	public int LineNumber { get; set; }
    public int CharacterNumber { get; set; }

	public WhaleCodeCompilerException(string message, int lineNumber, int characterNumber = 0) : base(message)
	{
		LineNumber = lineNumber;
        CharacterNumber = characterNumber;
	}

}
