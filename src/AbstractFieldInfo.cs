/*
 * Supplies a FieldInfo subclass whose overrides return fixed values instead of describing a real
 * field: a default handle, a null type and name, Private attributes, and null from both attribute
 * lookups.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// Stays abstract because the inherited abstract members GetValue, SetValue, DeclaringType and
/// ReflectedType are left for subclasses.
/// </summary>
abstract public class AbstractFieldInfo : FieldInfo
{
    public override RuntimeFieldHandle FieldHandle
    {
        get
        {
            return default(RuntimeFieldHandle);
        }
    }

    public override Type FieldType
    {
        get
        {
            return null;
        }
    }

    public override FieldAttributes Attributes
    {
        get
        {
            return FieldAttributes.Private;
        }
    }

    public override string Name
    {
        get
        {
            return null;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool IsDefined(Type attributeType, [MarshalAs(UnmanagedType.U1)] bool inherit)
    {
        // Answers true for any attribute type and inherit flag without reading either argument.
        return true;
    }

    public override object[] GetCustomAttributes([MarshalAs(UnmanagedType.U1)] bool inherit)
    {
        return null;
    }

    public override object[] GetCustomAttributes(Type attributeType, [MarshalAs(UnmanagedType.U1)] bool inherit)
    {
        return null;
    }
}
