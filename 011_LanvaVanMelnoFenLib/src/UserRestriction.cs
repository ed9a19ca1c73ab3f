/*
 * Ties a user-created object to a user, and Match tests a pair against both.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public class UserRestriction : UserDeletableObject, IUserRestriction
    {
        public UserRestriction(IUserCreatedObject restricted, User user)
        {
            Condition.ArgumentIsNotNull(restricted, "restricted");
            Condition.ArgumentIsNotNull(user, "user");
            this.Restricted = restricted;
            this.User = user;
        }

        public IUserCreatedObject Restricted { get; }

        public User User { get; }

		public bool Match(IUserCreatedObject @object, User user)
		{
			// == on the interface type compares references, while users match by Id. A null user
			// argument throws NullReferenceException.
			return Restricted == @object && User.Id == user.Id;
		}
    }
}
