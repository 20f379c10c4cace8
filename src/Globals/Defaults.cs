/*
 * Supplies a fixed fallback date of birth of 1 January 1930.
 */
using System;

namespace Trakker.Globals
{
    public static class Defaults
    {
        public static readonly DateTime DoB = new DateTime(1930, 1, 1);
    }
}
