using System;
using UnityEngine;

/// <summary>
/// Pairs a command word with its display text.
/// </summary>
[Serializable]
public class KeyCodePair
{
	//Code represents the command word (i.e. "width"), richtext is the description  (i.e. "width")
	public string code;
	public string richText;
}
