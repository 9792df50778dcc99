/*
 * Flag bits a console callback returns; Handled combines with skipping refocus or clearing.
 */
using System;

[Flags]
public enum ConsoleCallbackCommand
{
	NotHandled = 0,
	Handled = 1,
	DoNotRefocusConsole = 2,
	DoNotClearConsole = 4
}
