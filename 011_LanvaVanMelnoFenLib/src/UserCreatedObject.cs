/*
 * Base for objects that record their creator and creation time, on top of IdObject's Id. The three
 * constructors cover an object loaded with its id, user and time (the user must not be null), a
 * new object created now by a user, and an empty object. SaveCreationInfo fills in the same data
 * later. The object also holds user restrictions that decide access, and every query goes through
 * Available() on that list. Subclasses raise Changed through OnChanged.
 */
using MelnoFen.Kernel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class UserCreatedObject : IdObject, IUserCreatedObject, IUserRestrictedObject
    {
        private DateTime _timeCreation;

        private User _userCreation;

        public event EventHandler Changed;

        private readonly List<IUserRestriction> _userRestrictions = new List<IUserRestriction>();

        protected UserCreatedObject(Int32 id, User userCreation, DateTime timeCreation)
        {
            Condition.ArgumentIsNotNull(userCreation, "userCreation");
            Id = id;
            _userCreation = userCreation;
            _timeCreation = timeCreation;
        }

        /// <summary>
        /// Does not check for a null user, and takes the creation time from local DateTime.Now.
        /// </summary>
        protected UserCreatedObject(User userCreation)
        {
            _userCreation = userCreation;
            _timeCreation = DateTime.Now;
        }

        protected UserCreatedObject()
        {
        }

        #region IUserCreatedObject Members

        public virtual DateTime TimeCreation
        {
            get
            {
                return _timeCreation;
            }
            set
            {
                _timeCreation = value;
            }
        }

        public virtual User UserCreation
        {
            get
            {
                return _userCreation;
            }
            set
            {
                _userCreation = value;
            }
        }

        protected void OnChanged(EventArgs args)
        {
            Changed?.Invoke(this, args);
        }

        #endregion

        /// <summary>
        /// Overwrites id, creator and time together, with the same null check as the loading
        /// constructor.
        /// </summary>
        public void SaveCreationInfo(Int32 id, User userCreation, DateTime timeCreation)
        {
            Condition.ArgumentIsNotNull(userCreation, "userCreation");
            Id = id;
            _userCreation = userCreation;
            _timeCreation = timeCreation;
        }

        #region IUserRestrictedObject Members

        public bool HasUserRestriction
        {
            get { return _userRestrictions.Available().Any(); }
        }

        /// <summary>
        /// A restriction already in the list, by Contains, is ignored, so adding it twice keeps one
        /// entry.
        /// </summary>
        public void AddUserRestriction(IUserRestriction userRestriction)
        {
            Condition.ArgumentIsNotNull(userRestriction, "userRestriction");
            if (!_userRestrictions.Contains(userRestriction))
            {
                _userRestrictions.Add(userRestriction);
            }
        }

        /// <summary>
        /// Admins are always granted access. Other users need an available restriction whose user
        /// has the same Id, so users are matched by Id rather than by reference.
        /// </summary>
        public bool AccessGranted(User user)
        {
            Condition.ArgumentIsNotNull(user, "user");
            return user.IsAdmin || _userRestrictions.Available().Any(r => r.User.Id == user.Id);
        }

        public IEnumerable<User> GetUsersAccessGranted()
        {
            return _userRestrictions.Available().Select(r => r.User);
        }

        public IEnumerable<IUserRestriction> GetAvailableUserRestrictions()
        {
            return _userRestrictions.Available();
        }

        #endregion
    }
}
