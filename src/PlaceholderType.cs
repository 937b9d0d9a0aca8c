using Microsoft.VisualC;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// Has no members; it only exists as a named type.
/// </summary>
unsafe public class PlaceholderType
{
}
