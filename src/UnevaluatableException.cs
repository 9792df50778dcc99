/*
 * Declares UnevaluatableException, a plain exception with no message or extra data.
 */
using System;
using UnityEngine;

public class UnevaluatableException : Exception {
    public UnevaluatableException() { }
}
