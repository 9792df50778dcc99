/*
 * Log entry kinds as flag bits; no member is zero, so default(LogEntryType) is unnamed.
 */
using System;

[Flags]
public enum LogEntryType
{
	think = 1,
	error = 2,
	info = 4,
	chat = 8,
	quest = 16
}
