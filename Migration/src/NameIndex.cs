/*
 * Holds a single static map from name strings to integer ids, shared process-wide.
 */
using System.Collections.Generic;

internal sealed class NameIndex
{
    internal static Dictionary<string, int> nameToId;
}
