/*
 * Declares three pointer-based structs, each with a static Assign that takes target and source
 * pointers and has an empty body, so calling it changes neither block.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Security;

unsafe struct NativeMatrixRef
{
    [SpecialName]
    public static void Assign(NativeMatrixRef* target, NativeMatrixRef* source)
    {
    }
}

unsafe struct NativeVertexRef
{
    [SpecialName]
    public static void Assign(NativeVertexRef* target, NativeVertexRef* source)
    {
    }
}

unsafe struct NativeIndexRef
{
    [SpecialName]
    public static void Assign(NativeIndexRef* target, NativeIndexRef* source)
    {
    }
}
