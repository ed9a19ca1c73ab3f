namespace LanvaVan.MelnoFen.Lib
{
    using System;

    /// <summary>
    /// A kind/value pair attached by id to a record of type T. The record itself may be bound
    /// later.
    /// </summary>
    public class Tag<T> : UserDeletableObject<IUserCreatedObject>
        where T: class, IIdObject
    {
		private T _target;

        /// <summary>
        /// With only an id, Target stays null until it is bound.
        /// </summary>
        internal Tag(
            int id, 
            int targetId, 
            string kind, 
            string value, 
            User userCreation, 
            DateTime timeCreation)
            : base(id, userCreation, timeCreation)
        {
            Condition.ArgumentIsNotNull(kind, "kind");
            this.TargetId = targetId;
            this.Kind = kind;
            this.Value = value;
        }

        internal Tag(
            int id,
            T target,
            string kind,
            string value,
            User userCreation, 
            DateTime timeCreation)
            : base(id, userCreation, timeCreation)
        {
            Condition.ArgumentIsNotNull(kind, "kind");
            Condition.ArgumentIsNotNull(target, "target");
            // TargetId comes from the target, so the id and the object agree from the start.
            this.TargetId = target.Id;
            _target = target;
            this.Kind = kind;
            this.Value = value;
        }

        public string Kind { get; }

        /// <summary>
        /// Gets the target object or null if the object has not yet been bound. Binding is done with the <see cref="ObjectManager"/> by calling 
        /// <see cref="ManagerForTagsForAppointments.BindTargets"/> (actually because the Target setter is internal), or 
        /// similar methods.
        /// </summary>
        public T Target
		{
			get { return _target; }
			internal set
			{
				// Only an object with the same Id can be bound. Null unbinds.
				if (value != null && value.Id != this.TargetId)
					throw new ArgumentException("value.Id", "value");
				_target = value;
			}
		}

        public int TargetId { get; }
        public string UserFriendlyDescription { get; set; } = string.Empty;
        public string Value { get; }
    }
}
