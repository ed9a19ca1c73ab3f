using System;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Interface provides access to creation informations of an object
    /// <para>
    /// This object must know it's creation user and time
    /// </para>
	/// </summary>
	public interface IUserCreatedObject : IIdObject, IChangeableObject, IHistoryObject
	{
        /// <summary>
        /// User who created the object.
        /// </summary>
        User UserCreation { get; set; }

        /// <summary>
        /// Time the object was created.
        /// </summary>
        DateTime TimeCreation { get; set; }

        /// <summary>
        /// Sets id, creator and creation time in one call.
        /// </summary>
        void SaveCreationInfo(int id, User userCreation, DateTime timeCreation);
	}
}
