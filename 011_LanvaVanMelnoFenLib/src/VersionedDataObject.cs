using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
	public abstract class VersionedDataObject<TData> : UserCreatedObject, IVersionedDataObject<TData>
		where TData : class, IUserCreatedObject
	{
		private readonly List<TData> _datas = new List<TData>();

		protected VersionedDataObject(int id, User userCreation, DateTime timeCreation) : base(id, userCreation, timeCreation) { }

		/// <summary>
		/// Initialisiert die Instanz von <see cref="VersionedDataObject{TData}"/>.
		/// </summary>
		protected VersionedDataObject(User user) : base(user) { }

		/// <summary>
		/// Initialisiert die Instanz von <see cref="VersionedDataObject{TData}"/>.
		/// </summary>
		protected VersionedDataObject() { }

		/// <summary>
		/// Liefert alle bislang vorhandenen Datensätze in zeitlicher Reihenfolge.
		/// </summary>
		public List<TData> Data {
			get { return new List<TData>(_datas); }
		}

		/// <summary>
		/// Gibt an, ob schon Daten vorhanden sind.
		/// </summary>
		public bool HasData {
			get { return _datas.Count > 0; }
		}

		/// <summary>
		/// Liefert den aktuellen Besitzer des Objekts.
		/// </summary>
		public virtual User Owner {
			get { return UserCreation; }
		}

		/// <summary>
		/// Entfernt Daten.
		/// </summary>
		public void Remove(TData data) {
			Condition.ArgumentIsNotNull(data, "data");

			_datas.Remove(data);
		}

		/// <summary>
		/// Liefert aus dem letzten gültigen Datensatz ein Objekt.
		/// </summary>
		/// <param name="func">Funktion, die den Wert aus dem Datensatz ermittelt.</param>
		/// <returns>Liefert Ergebnis der übergebenen Funktion.</returns>
		protected T FromLastData<T>(Func<TData, T> func) {
			return FromLastData(func, default(T));
		}

		/// <summary>
		/// Liefert aus dem letzten gültigen Datensatz ein Objekt.
		/// Ist dieses Objekt <see cref="IsDeleted"/>, wird der Default zurückgeliefert.
		/// </summary>
		/// <param name="func">Funktion, die den Wert aus dem Datensatz ermittelt.</param>
		/// <returns>Liefert Ergebnis der übergebenen Funktion.</returns>
		protected T FromLastDataIfAvailable<T>(Func<TData, T> func) where T : class, IUserDeletableObject {
			return FromLastDataIfAvailable(func, default(T));
		}

		/// <summary>
		/// Liefert aus dem letzten gültigen Datensatz ein Objekt.
		/// Ist dieses Objekt <see cref="IsDeleted"/>, wird der Default zurückgeliefert.
		/// </summary>
		/// <param name="func">Funktion, die den Wert aus dem Datensatz ermittelt.</param>
		/// <param name="default">Defaultwert, der zurückgeliefert wird, wenn kein gültiger Datensatz vorhanden ist.</param>
		/// <returns>Liefert Ergebnis der übergebenen Funktion.</returns>
		protected T FromLastDataIfAvailable<T>(Func<TData, T> func, T @default) where T : class, IUserDeletableObject {
			T result = FromLastData(func);
			if (result == null || result.IsDeleted)
				return @default;

			return result;
		}

		/// <summary>
		/// Liefert aus dem letzten gültigen Datensatz ein Objekt.
		/// </summary>
		/// <param name="func">Funktion, die den Wert aus dem Datensatz ermittelt.</param>
		/// <param name="default">Defaultwert, der zurückgeliefert wird, wenn kein gültiger Datensatz vorhanden ist.</param>
		/// <returns>Liefert Ergebnis der übergebenen Funktion.</returns>
		protected T FromLastData<T>(Func<TData, T> func, T @default) {
			if (!HasData)
				return @default;

			return func(GetLast());
		}

		/// <summary>
		/// Fügt einen neuen Datensatz hinzu.
		/// </summary>
		public virtual void Add(TData data) {
			Condition.ArgumentIs(
					data,
					d => !(d is IUserDeletableObject),
					"data",
					"veränderliche Daten dürfen keine löschbaren Daten sein.");
			Condition.ArgumentIs(data, d => !this.Contains(d), "data", "Contains");

			this._datas.Add(data);
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Gibt an, ob die Datensätze bereits einen übergebenen Datensatz enthalten.
		/// </summary>
		/// <param name="data">Datensatz.</param>
		/// <returns>Liefert <c>true</c> falls die Daten vorhanden sind, ansonsten <c>false</c>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="data"/> ist <c>null</c>.</exception>
		public bool Contains(TData data) {
			Condition.ArgumentIsNotNull(data, "data");

			return _datas.Contains(data);
		}

		/// <summary>
		/// Liefert den letzten Datensatz.
		/// </summary>
		public TData GetLast() {
			return _datas.Last();
		}

		public virtual void SetOwner(User owner) {
			throw new InvalidOperationException("Misssing implementation");
		}

	}
}
