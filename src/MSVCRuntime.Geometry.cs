using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Security;

unsafe struct NativeMatrixRef
{
    /// <summary>
    /// Assignment for these types copies nothing.
    /// </summary>
    [SpecialName]
    public static void Assign(NativeMatrixRef* c, NativeMatrixRef* g)
    {
    }
}

unsafe struct NativeVertexRef
{
    [SpecialName]
    public static void Assign(NativeVertexRef* c, NativeVertexRef* g)
    {
    }
}

unsafe struct NativeIndexRef
{
    [SpecialName]
    public static void Assign(NativeIndexRef* c, NativeIndexRef* g)
    {
    }
}
