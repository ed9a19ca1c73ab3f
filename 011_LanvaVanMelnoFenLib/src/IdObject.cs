using System;
using System.Diagnostics.Eventing.Reader;

namespace LanvaVan.MelnoFen.Lib {
	/// <summary>
	/// Implements a class marked <see cref="IIdObject"/>.
	/// </summary>
	public class IdObject : IIdObject, IComparable, IPackageExecutionObject {

		/// <summary>
		/// IDs start at Int32.MinValue, so instances created in memory get negative IDs and count
		/// as dynamic until Id is set.
		/// </summary>
		private static Int32 _lastId = Int32.MinValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="IdObject"/> class.
		/// </summary>
		public IdObject() {
			Id = _lastId++;
		}

		/// <summary>
		/// Gets a value indicating whether the object is dynamic.
		/// </summary>
		/// <value>
		/// <c>true</c> if the object is dynamic; otherwise, <c>false</c>
		/// </value>
		public Boolean IsDynamic {
			get {
				return Id <= 0;
			}
		}

		/// <summary>
		/// Gets or sets the object ID.
		/// </summary>
		public Int32 Id { get; set; }
		public Boolean IsPersisted {
			get {
				return Id > 0;
			}
		}

		/// <summary>
		/// Compares this IdObject with another object and returns an value indicating 
		/// the relative order of the object.
		/// </summary>
		/// <param name="obj">object that should be compared to the IdObject</param>
		/// <returns>an <see cref="Int32"/> value indicating the relative order</returns>
		public virtual Int32 CompareTo(Object obj) {
			IIdObject o = obj as IIdObject;
			if (o == null) {
				return 1;
			}
			// With mixed signs the order is reversed, so positive (persisted) IDs sort before
			// negative ones.
			if (Id < 0 && o.Id > 0 || Id > 0 && o.Id < 0) {
				return o.Id.CompareTo(Id);
			}
			// Two zero IDs are never equal here; the result is always 1.
			if (Id == 0 && o.Id == 0) {
				return 1;
			}
			return Id.CompareTo(o.Id);
		}
	}
}
