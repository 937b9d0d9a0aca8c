using Microsoft.VisualC;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;

internal unsafe struct NativeBufferRef
{
    /// <summary>
    /// Assignment for this type copies nothing.
    /// </summary>
    [SpecialName]
    public static void Assign(NativeBufferRef* g, NativeBufferRef* k)
    {
    }
}

internal unsafe struct NativeSpanRef
{
    /// <summary>
    /// Assignment is delegated to the native copy routine so native copy semantics are kept.
    /// </summary>
    [SpecialName]
    public static void Assign(NativeSpanRef* c, NativeSpanRef* g)
    {
        NativeModule.CopyAssign(c, g);
    }
}

internal unsafe struct NativeStreamRef
{
    [SpecialName]
    public static void Assign(NativeStreamRef* c, NativeStreamRef* g)
    {
        NativeModule.CopyAssign(c, g);
    }
}
