using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib {
	/// <summary>
	/// Basisklasse für Objekte, die von Benutzern gelöscht werden können.
	/// </summary>
	public abstract class UserDeletableObject<TData> : VersionedDataObject<TData>, IUserDeletableObject where TData : class, IUserCreatedObject {

		private readonly IUserDeletableObject _parent;
		private IUserDeletableObject _implicitDeletor;
		private DateTime _timeDeletion;
		private User _userDeletion;

		public event EventHandler Deleted;

		private readonly List<IUserDeletableObject> _deletionGuides = new List<IUserDeletableObject>();

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(IUserDeletableObject parent, int id, User userCreation, DateTime timeCreation, User userDeletion, DateTime timeDeletion)
			: base(id, userCreation, timeCreation) {

			Condition.ArgumentIsNotNull(userDeletion, "userDeletion");

			_parent = parent;

			_userDeletion = userDeletion;
			_timeDeletion = timeDeletion;
		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(int id, User userCreation, DateTime timeCreation, User userDeletion, DateTime timeDeletion)
			: this(null, id, userCreation, timeCreation, userDeletion, timeDeletion) {

		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(IUserDeletableObject parent, int id, User userCreation, DateTime timeCreation)
			: base(id, userCreation, timeCreation) {
			_parent = parent;
		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(int id, User userCreation, DateTime timeCreation)
			: this(null, id, userCreation, timeCreation) {

		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(IUserDeletableObject parent, User user)
			: base(user) {
			_parent = parent;

			if (_parent != null)
				AddImplicitDeletionGuide(_parent);
		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(User user)
			: this(null, user) {

		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject(IUserDeletableObject parent) {
			_parent = parent;

			if (_parent != null)
				AddImplicitDeletionGuide(_parent);
		}

		/// <summary>
		/// Initialisiert die Instanz von <see cref="UserDeletableObject"/>.
		/// </summary>
		protected UserDeletableObject() {

		}

		/// <summary>
		/// Gibt an, ob dieses Objekt explizit gelöscht wurde.
		/// </summary>
		public virtual bool IsExplicitDeleted {
			get { return this._userDeletion != null; }
		}

		/// <summary>
		/// Gibt an, ob dieses Objekt implizit gelöscht wurde.
		/// </summary>
		public virtual bool IsImplicitDeleted {
			get { return _implicitDeletor != null; }
		}

		/// <summary>
		/// Gibt an, ob dieses Objekt gelöscht werden kann.
		/// </summary>
		public virtual bool IsDeletable {
			get { return !this.IsExplicitDeleted; }
		}

		/// <summary>
		/// Gibt an, ob dieses Objekt gelöscht wurde.
		/// </summary>
		public virtual bool IsDeleted {
			get { return IsExplicitDeleted || IsImplicitDeleted; }
		}

		public virtual IUserDeletableObject Parent {
			get { return _parent; }
		}

		/// <summary>
		/// Liefert den Zeitpunkt der Löschung dieses Objekts.
		/// </summary>
		public virtual DateTime TimeDeletion {
			get {
				if (!IsDeleted)
					throw new InvalidOperationException("Das Objekt ist nicht gelöscht.");

				if (_userDeletion == null)
					return _implicitDeletor.TimeDeletion;

				return _timeDeletion;
			}
		}

		/// <summary>
		/// Liefert den Benutzer, der die Löschung dieses Objekts durchgeführt hat.
		/// </summary>
		public virtual User UserDeletion {
			get {
				if (!this.IsDeleted)
					throw new InvalidOperationException("Das Objekt ist nicht gelöscht.");

				if (_userDeletion == null)
					return _implicitDeletor.UserDeletion;

				return _userDeletion;
			}
		}

		/// <summary>
		/// Markiert dieses Objekt als explizit gelöscht.
		/// </summary>
		public virtual void Delete(User userDeletion) {
			Delete(userDeletion, DateTime.Now);
		}

		/// <summary>
		/// Markiert dieses Objekt als explizit gelöscht.
		/// </summary>
		public virtual void Delete(User userDeletion, DateTime timeDeletion) {
			Condition.ArgumentIsNotNull(userDeletion, "userDeletion");
			Condition.IsValidOperationIf(IsDeletable, "Das Objekt ist bereits als explizit gelöscht markiert.");

			this._userDeletion = userDeletion;
			this._timeDeletion = timeDeletion;

			foreach (IUserDeletableObject g in _deletionGuides)
				g.Deleted -= Guide_Deleted;

			if (!this.IsImplicitDeleted)
				OnDeleted();
		}

		protected void OnDeleted() {
			if (Deleted != null)
				Deleted(this, EventArgs.Empty);
		}

		protected void Guide_Deleted(object sender, EventArgs e) {
			if (_implicitDeletor != null)
				return;

			IUserDeletableObject guideObject = (IUserDeletableObject)sender;
			guideObject.Deleted -= Guide_Deleted;
			SetImplicitDeletor(guideObject);
		}

		protected void AddImplicitDeletionGuide(IUserDeletableObject guide) {
			Condition.ArgumentIsNotNull(guide, "guide");
			Condition.ArgumentIs(
					guide,
					g => !_deletionGuides.Contains(g),
					"guide",
					"Dieses Objekt ist bereits Leitobjekt");

			_deletionGuides.Add(guide);

			if (!IsDeleted) {
				if (guide.IsDeleted)
					SetImplicitDeletor(guide);
				else
					guide.Deleted += Guide_Deleted;
			}
		}

		private void SetImplicitDeletor(IUserDeletableObject guide) {
			System.Diagnostics.Trace.Assert(guide != null, "Leitobjekt ist null");
			System.Diagnostics.Trace.Assert(_deletionGuides.Contains(guide), "Leitobjekt nicht in Liste enthalten");
			System.Diagnostics.Trace.Assert(_implicitDeletor == null, "Bereits implizit gelöscht");

			this._implicitDeletor = guide;
			OnDeleted();
		}

		protected void RemoveImplicitDeletionGuide(IUserDeletableObject guide) {
			if (guide == null)
				throw new ArgumentNullException("guide");
			if (!_deletionGuides.Contains(guide))
				throw new ArgumentException("Dieses Objekt ist kein Leitobjekt", "guide");

			guide.Deleted -= Guide_Deleted;
			_deletionGuides.Remove(guide);

			if (_implicitDeletor == guide)
				_implicitDeletor = _deletionGuides.FirstOrDefault(g => g.IsDeleted);
		}

	}

}
