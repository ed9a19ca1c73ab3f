/*
 * Contract for objects whose access can be restricted per user: add restrictions, check a user,
 * and list granted users and available restrictions.
 */
using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IUserRestrictedObject
	{
        bool HasUserRestriction { get; }

        void AddUserRestriction(IUserRestriction userRestriction);

        bool AccessGranted(User user);

        IEnumerable<User> GetUsersAccessGranted();

        IEnumerable<IUserRestriction> GetAvailableUserRestrictions();
	}
}
