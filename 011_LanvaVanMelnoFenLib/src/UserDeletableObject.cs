/*
 * Adds soft deletion to user-created objects. Explicit deletion records the deleting user and time
 * on the object itself. Implicit deletion happens when one of its deletion guides is deleted; the
 * parent is added as a guide by default. The object subscribes to each guide's Deleted event and
 * remembers the first deleted guide as its implicit deletor. Deletion time and user come from its
 * own record when it was deleted explicitly, and otherwise from that guide. Deleted is raised when
 * the object passes from not deleted to deleted through Delete, a guide's deletion, or the adding
 * of an already deleted guide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class UserDeletableObject : UserCreatedObject, IUserDeletableObject
    {
        public event EventHandler Deleted;

        /// <summary>
        /// Objects whose deletion implies the deletion of this object.
        /// </summary>
        private readonly List<IUserDeletableObject> _deletionGuides = new List<IUserDeletableObject>();

        private readonly IUserDeletableObject _parent;

        /// <summary>
        /// The guide that caused implicit deletion; null while the object is not implicitly
        /// deleted.
        /// </summary>
        private IUserDeletableObject _implicitDeletor;

        private DateTime _timeDeletion;

        /// <summary>
        /// Non-null marks explicit deletion; _timeDeletion is meaningful only while this is set.
        /// </summary>
        private User _userDeletion;

        /// <summary>
        /// For an object loaded as already explicitly deleted. The parent is stored but not added
        /// as a guide, so the object never subscribes to it.
        /// </summary>
        protected UserDeletableObject(IUserDeletableObject parent, Int32 id, User userCreation, DateTime timeCreation, User userDeletion, DateTime timeDeletion)
            : base(id, userCreation, timeCreation)
        {
            Condition.ArgumentIsNotNull(userDeletion, "userDeletion");

            _parent = parent;

            _userDeletion = userDeletion;
            _timeDeletion = timeDeletion;
        }

        protected UserDeletableObject(Int32 id, User userCreation, DateTime timeCreation, User userDeletion, DateTime timeDeletion)
            : this(null, id, userCreation, timeCreation, userDeletion, timeDeletion)
        {
        }

        /// <summary>
        /// For an object loaded as not deleted. A parent that is already deleted makes this object
        /// implicitly deleted during construction.
        /// </summary>
        protected UserDeletableObject(IUserDeletableObject parent, Int32 id, User userCreation, DateTime timeCreation)
            : base(id, userCreation, timeCreation)
        {
            _parent = parent;

            if (_parent != null)
            {
                AddImplicitDeletionGuide(_parent);
            }
        }

        protected UserDeletableObject(Int32 id, User userCreation, DateTime timeCreation)
            : this(null, id, userCreation, timeCreation)
        {
        }

        /// <summary>
        /// For a new object. The creation time is now, and the parent becomes a guide in the same
        /// way as in the loading constructor.
        /// </summary>
        protected UserDeletableObject(IUserDeletableObject parent, User user)
            : base(user)
        {
            _parent = parent;

            if (_parent != null)
            {
                AddImplicitDeletionGuide(parent);
            }
        }

        protected UserDeletableObject(User user)
            : this(null, user)
        {
        }

        protected UserDeletableObject(IUserDeletableObject parent)
        {
            _parent = parent;

            if (_parent != null)
            {
                AddImplicitDeletionGuide(parent);
            }
        }

        protected UserDeletableObject()
        {
        }

        public IEnumerable<IUserDeletableObject> DeletionGuides
        {
            get { return _deletionGuides.AsEnumerable(); }
        }

        public virtual bool IsExplicitDeleted
        {
            get { return _userDeletion != null; }
        }

        public virtual bool IsImplicitDeleted
        {
            get { return _implicitDeletor != null; }
        }

        /// <summary>
        /// Only explicit deletion blocks Delete, so an object that is only implicitly deleted can
        /// still be deleted explicitly.
        /// </summary>
        public virtual bool IsDeletable
        {
            get { return !IsExplicitDeleted; }
        }

        public virtual bool IsDeleted
        {
            get { return IsExplicitDeleted || IsImplicitDeleted; }
        }

        public virtual IUserDeletableObject Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Throws when the object is not deleted. Its own explicit time wins. Otherwise the value
        /// is taken from the implicit deletor, and the chain can be longer: if a grandparent is
        /// deleted at time t, its child and grandchild are both implicitly deleted and each returns
        /// t.
        /// </summary>
        public virtual DateTime TimeDeletion
        {
            get
            {
                if (!IsDeleted)
                {
                    throw new InvalidOperationException("Das Objekt ist nicht gelöscht.");
                }

                if (_userDeletion == null)
                {
                    return _implicitDeletor.TimeDeletion;
                }

                return _timeDeletion;
            }
        }

        /// <summary>
        /// Resolved like TimeDeletion: its own user if deleted explicitly, otherwise the user taken
        /// from the implicit deletor chain.
        /// </summary>
        public virtual User UserDeletion
        {
            get
            {
                if (!IsDeleted)
                {
                    throw new InvalidOperationException("Das Objekt ist nicht gelöscht.");
                }

                if (_userDeletion == null)
                {
                    return _implicitDeletor.UserDeletion;
                }

                return _userDeletion;
            }
        }

        public virtual void Delete(User userDeletion)
        {
            Delete(userDeletion, DateTime.Now);
        }

        /// <summary>
        /// Requires a non-null user, a time strictly after TimeCreation, and no earlier explicit
        /// deletion. Once deleted explicitly, guide events no longer matter, so all subscriptions
        /// are dropped.
        /// </summary>
        public virtual void Delete(User userDeletion, DateTime timeDeletion)
        {
            Condition.ArgumentIsNotNull(userDeletion, "userDeletion");
            Condition.ArgumentIs(timeDeletion, dt => dt > TimeCreation, "timeDeletion", "timeDeletion < timeCreation");
            Condition.IsValidOperationIf(IsDeletable, "Das Objekt ist bereits als explizit gelöscht markiert.");

            _userDeletion = userDeletion;
            _timeDeletion = timeDeletion;

            foreach (var guide in _deletionGuides)
            {
                guide.Deleted -= Guide_Deleted;
            }

            // An implicit deletion has already raised Deleted, so it is not raised a second time.
            if (!IsImplicitDeleted)
            {
                OnDeleted();
            }
        }

        protected void OnDeleted()
        {
            Deleted?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Once an implicit deletor exists, later guide deletions are ignored. Only the sender is
        /// unsubscribed here; the other guides stay subscribed. The sender must be an
        /// IUserDeletableObject, or the cast throws.
        /// </summary>
        protected void Guide_Deleted(object sender, EventArgs e)
        {
            if (_implicitDeletor != null)
            {
                return;
            }

            var guide = (IUserDeletableObject) sender;

            guide.Deleted -= Guide_Deleted;

            SetImplicitDeletor(guide);
        }

        /// <summary>
        /// The asserts state the preconditions: the guide is non-null, it is in the list, and no
        /// implicit deletor is set yet.
        /// </summary>
        private void SetImplicitDeletor(IUserDeletableObject guide)
        {
            Trace.Assert(guide != null, "Leitobjekt ist null");
            Trace.Assert(_deletionGuides.Contains(guide), "Leitobjekt nicht in Liste enthalten");
            Trace.Assert(_implicitDeletor == null, "Bereits implizit gelöscht");

            _implicitDeletor = guide;

            OnDeleted();
        }

        /// <summary>
        /// Throws for a null guide or one that is already listed. The guide is listed in every
        /// other case. If this object is not deleted yet, a guide that is already deleted deletes
        /// it at once, and any other guide is subscribed to. If this object is already deleted, the
        /// guide is only listed.
        /// </summary>
        protected void AddImplicitDeletionGuide(IUserDeletableObject guide)
        {
            if (guide == null)
            {
                throw new ArgumentNullException("guide");
            }

            if (_deletionGuides.Contains(guide))
            {
                throw new ArgumentException("Dieses Objekt ist bereits Leitobjekt", "guide");
            }

            _deletionGuides.Add(guide);

            if (!IsDeleted)
            {
                if (guide.IsDeleted)
                {
                    SetImplicitDeletor(guide);
                }
                else
                {
                    guide.Deleted += Guide_Deleted;
                }
            }
        }

        /// <summary>
        /// Throws for a null guide or one that is not listed. If the removed guide was the implicit
        /// deletor, the first remaining deleted guide takes its place. When none is left, the
        /// deletor is null and the object counts as not implicitly deleted, with no event raised.
        /// </summary>
        protected void RemoveImplicitDeletionGuide(IUserDeletableObject guide)
        {
            if (guide == null)
            {
                throw new ArgumentNullException("guide");
            }
            if (!_deletionGuides.Contains(guide))
            {
                throw new ArgumentException("Dieses Objekt ist kein Leitobjekt", "guide");
            }
            // Removing a handler that was never added has no effect, so this also works for guides
            // that were listed without a subscription.
            guide.Deleted -= Guide_Deleted;
            _deletionGuides.Remove(guide);

            if (_implicitDeletor == guide)
            {
                _implicitDeletor = _deletionGuides.FirstOrDefault(g => g.IsDeleted);
            }
        }
    }
}
