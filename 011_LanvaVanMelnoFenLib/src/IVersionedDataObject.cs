using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    ///     Base interface for versioned data object (CS, Pricelist)
    /// </summary>
    /// <typeparam name="TData">CS, Pricelist</typeparam>
    public interface IVersionedDataObject<TData>
        where TData : class, IUserCreatedObject
    {
        /// <summary>
        /// All data versions.
        /// </summary>
        List<TData> Data { get; }

        /// <summary>
        /// True if any version exists.
        /// </summary>
        bool HasData { get; }

        /// <summary>
        /// Owner of the versioned object.
        /// </summary>
        User Owner { get; }

        /// <summary>
        /// Adds a new version.
        /// </summary>
        void Add(TData data);

        /// <summary>
        /// Returns whether the version belongs here.
        /// </summary>
        bool Contains(TData data);

        /// <summary>
        /// Returns the latest version.
        /// </summary>
        TData GetLast();

        /// <summary>
        /// Sets the owner.
        /// </summary>
        void SetOwner(User owner);
    }
}
