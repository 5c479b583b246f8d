/*
 * Builds a lookup key by appending a fixed postfix to the caller's key, then turns the matching
 * string parameter into a directory reference, or returns null when there is none.
 */
using System;

namespace DORNEVAN.Common.IO;

internal static class DirectoryReferenceExtension
{
    private static readonly string DirectoryReferencePostFix = "_DirectoryReference";

    public static DirectoryReference? GetDirectoryReference(this Parameters parameters, ReadOnlySpan<char> lookupKey)
    {
        ReadOnlySpan<char> postfix = DirectoryReferencePostFix.AsSpan();
        // The key is assembled on the stack, so "Output" becomes "Output_DirectoryReference"
        // without allocating a string.
        Span<char> refinedKey = stackalloc char[lookupKey.Length + postfix.Length];
        lookupKey.CopyTo(refinedKey);
        postfix.CopyTo(refinedKey[lookupKey.Length..]);
        if (!parameters.TryGetValue<string>((ReadOnlySpan<char>)refinedKey, out string? value))
        {
            return null;
        }

        return DirectoryReference.Create(value);
    }
}
