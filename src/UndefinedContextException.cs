/*
 * Declares UndefinedContextException, a plain exception with no message or extra data.
 */
using System;

public class UndefinedContextException : Exception {
    public UndefinedContextException() { }
}
