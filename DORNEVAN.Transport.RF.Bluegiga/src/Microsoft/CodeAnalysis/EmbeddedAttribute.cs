/*
 * Declares a parameterless marker attribute in the Microsoft.CodeAnalysis namespace that carries
 * no data.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
    public EmbeddedAttribute()
    {
    }
}
