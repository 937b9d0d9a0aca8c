/*
 * Declares three pointer-based structs with static Assign methods: the buffer one has an empty
 * body, while the span and stream ones pass both pointers to NativeModule.CopyAssign.
 */
using Microsoft.VisualC;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;

internal unsafe struct NativeBufferRef
{
    [SpecialName]
    public static void Assign(NativeBufferRef* target, NativeBufferRef* source)
    {
    }
}

internal unsafe struct NativeSpanRef
{
    [SpecialName]
    public static void Assign(NativeSpanRef* target, NativeSpanRef* source)
    {
        NativeModule.CopyAssign(target, source);
    }
}

internal unsafe struct NativeStreamRef
{
    [SpecialName]
    public static void Assign(NativeStreamRef* target, NativeStreamRef* source)
    {
        NativeModule.CopyAssign(target, source);
    }
}
