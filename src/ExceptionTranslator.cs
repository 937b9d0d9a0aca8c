/*
 * Translate ignores its argument and returns null for any input.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;
using System.Security;
using System.Diagnostics.CodeAnalysis;

public class ExceptionTranslator
{
    public static Exception Translate(object c)
    {
        return null;
    }
}
