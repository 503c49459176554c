using System;

namespace Shared.WebApi.Offline.DB
{
    /// <summary>
    /// Bit flags that can be OR-ed together. Each named value below uses its own bits, except
    /// AllImplicit, which is a combination.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        None = 0,

        /// <summary>
        /// Create a primary key index for a property called 'Id' (case-insensitive).
        /// This avoids the need for the [PrimaryKey] attribute.
        /// </summary>
        ImplicitPK = 1,

        /// <summary>
        /// Create indices for properties ending in 'Id' (case-insensitive).
        /// This avoids the need for the [Indexed] attribute.
        /// </summary>
        ImplicitIndex = 2,

        /// <summary>
        /// Create a primary key for a property called 'Id' and
        /// create an indices for properties ending in 'Id' (case-insensitive).
        /// </summary>
        AllImplicit = 3,

        /// <summary>
        /// Force the primary key property to be auto incrementing.
        /// This avoids the need for the [AutoIncrement] attribute.
        /// The primary key property on the class should have type int or long.
        /// </summary>
        AutoIncPK = 4,

        /// <summary>
        /// Create virtual table using FTS3
        /// </summary>
        FullTextSearch3 = 0x100,

        /// <summary>
        /// Create virtual table using FTS4
        /// </summary>
        FullTextSearch4 = 0x200
    }
}
