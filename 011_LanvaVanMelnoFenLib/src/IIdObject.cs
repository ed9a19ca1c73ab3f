using System;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// An identified business object; the IPackageExecutionObject base lets lists of these be
	/// passed to package execution.
	/// </summary>
	public interface IIdObject : IComparable, IPackageExecutionObject
	{
        /// <summary>
        ///     ID of object
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Indicates whether the object persists or is watned to be persisted
        /// Info for mapper implementer - when true, object should not be persisted
        /// </summary>
        bool IsPersisted { get; }

        /// <summary>
        /// Indicates whether this object is dynamic and does not permanently persists
        /// </summary>
        bool IsDynamic { get; }
    }
}
