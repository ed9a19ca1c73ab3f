/*
 * User-deletable restriction pairing a restricted object with a User, where Match tests an object
 * and a user.
 */
namespace LanvaVan.MelnoFen.Lib
{
	public interface IUserRestriction : IUserDeletableObject
	{
        IUserCreatedObject Restricted { get; }

        User User { get; }

        bool Match(IUserCreatedObject @object, User user);
	}
}
