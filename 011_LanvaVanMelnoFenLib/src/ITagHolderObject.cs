using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Object that can carry tags.
    /// </summary>
    public interface ITagHolderObject
    {
        /// <summary>
        /// Whether tags may be set on this object.
        /// </summary>
        bool AllowTags { get; }

        /// <summary>
        ///     True; if any tag of _Tags_ is bound to this instance; false otherwise
        /// </summary>
        bool AnyTag { get; }

        /// <summary>
        ///     Returns canonical string representation
        /// </summary>
        /// <remarks>
        ///     Changing this value won't effect the collection _Tags_.
        /// </remarks>
        string TagHolder { get; }

        /// <summary>
        /// Tags bound to this object.
        /// </summary>
        IEnumerable<Tag> Tags { get; }

        /// <summary>
        /// Creates the tag collection of this object.
        /// </summary>
        void CreateTags();

        /// <summary>
        ///     Returns corresponding tag for _name_
        /// </summary>
        /// <param name="name">the tag's name</param>
        /// <returns>
        ///     corresponding tag for _name_ if found; null otherwise
        ///     <seealso cref="M:HasTag" />
        /// </returns>
        Tag GetTag(string name);

        /// <summary>
        ///     Checks whether this instance is tagged with a tag whose name is _name_
        /// </summary>
        /// <param name="name">tag's name</param>
        /// <returns>true, if tagged; otherwise false</returns>
        bool HasTag(string name);

        /// <summary>
        ///     Checks whether this instance is tagged with a tag whose name is _name_ and whose value is _value_
        /// </summary>
        /// <param name="name">tag's name</param>
        /// <param name="value">tag's value</param>
        bool HasTag(string name, string value);

        /// <summary>
        ///     Encondes all items as a string
        /// </summary>
        /// <returns>a string containing all tags</returns>
        string TagsToString();
    }
}
