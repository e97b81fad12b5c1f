/*
 * Holds a single static assembly-resolve event handler field, with no other members.
 */
using System;

public sealed class AssemblyResolver
{
    private static ResolveEventHandler _resolveHandler;
}
