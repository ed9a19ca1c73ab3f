using System;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Object that is marked deleted rather than removed.
	/// </summary>
	public interface IUserDeletableObject : IUserCreatedObject
	{
        /// <summary>
        /// User who deleted the object.
        /// </summary>
        User UserDeletion { get; }

        /// <summary>
        /// Time of deletion.
        /// </summary>
        DateTime TimeDeletion { get; }

        /// <summary>
        /// True once the object is deleted.
        /// </summary>
        bool IsDeleted { get; }

        /// <summary>
        ///     Indicates whether this object can be deleted
        /// </summary>
        bool IsDeletable { get; }

        /// <summary>
        ///     Returns a reference to parent item if the concept _Primary Details_ is being used
        /// </summary>
        IUserDeletableObject Parent { get; }

        /// <summary>
        /// Marks the object deleted by the user.
        /// </summary>
        void Delete(User userDeletion);

        /// <summary>
        /// Marks the object deleted by the user at the given time.
        /// </summary>
        void Delete(User userDeletion, DateTime timeDeletion);

        /// <summary>
        /// Raised when the object is deleted.
        /// </summary>
        event EventHandler Deleted;
	}
}
