/*
 * Keeps one lookup table that all code shares through a static field.
 */
using System.Collections;

internal class LookupStore
{
    /// <summary>
    /// Starts null until some code assigns it; Hashtable keys and values are untyped objects.
    /// </summary>
    internal static Hashtable Entries;
}
