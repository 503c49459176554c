/*
 * Bit flags for opening an SQLite connection, combined with bitwise OR; for example, ReadWrite |
 * Create gives 6.
 */
using System;

namespace Shared.WebApi.Offline.DB
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,
        /// <summary>
        /// ProtectionCompleteUntilFirstUserAuthentication is 0x00300000, the OR of the two values
        /// above it, so HasFlag(ProtectionComplete) is also true for it and these values must be
        /// compared by equality.
        /// </summary>
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }
}
