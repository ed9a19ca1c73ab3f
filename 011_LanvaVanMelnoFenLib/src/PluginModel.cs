/*
 * Keeps an in-memory cache of database objects keyed by id and fills it incrementally through the
 * direct-data plugin. Init registers the XML config and subscribes to database open and close
 * events, which switch Available and can start a delayed background first load. Select, Load and
 * Lookup each take the lock on BaseDictionary before calling Update, which reads rows, builds
 * objects through the RowToObject and AfterSelect hooks and raises Created. Insert writes rows,
 * gives the objects consecutive ids from the returned first id, and adds them to the cache at once
 * or only when an ambient transaction commits.
 */
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Xml;

namespace LanvaVan.MelnoFen.Lib
{
	public abstract class PluginModel<TObject> : Plugin, IPluginModel<TObject>
												 where TObject : class, IUserCreatedObject
	{
		/// <summary>
		/// Upper bound in milliseconds for the random delay before an automatic first load.
		/// </summary>
		private const int _LOAD_WAIT = 1000;
		/// <summary>
		/// Milliseconds that Select and Lookup wait for the BaseDictionary lock before throwing.
		/// </summary>
		private const int _MAX_WAIT = 5000;
		/// <summary>
		/// Static in a generic class, so each closed TObject type has its own instance.
		/// </summary>
		private static readonly Random _Random = new Random();
		/// <summary>
		/// Cache keyed by Id; it is also the lock object for every synchronized access in both
		/// classes.
		/// </summary>
		protected readonly SortedDictionary<int, TObject> BaseDictionary = new SortedDictionary<int, TObject>();
		protected bool AutoLoad;

		//
		// Parameters
		//
		protected string ColumnId = "id";
		protected string ColumnTimeCreation = "time_creation";
		protected string ColumnUserCreation = "user_creation";
		protected string Config;
		protected string InsertStatement = "insert";
		/// <summary>
		/// Highest id in the cache; Update passes it to the select statement, and CompleteInsert
		/// only advances it for gap-free ids.
		/// </summary>
		protected int LastId;

		//
		// Members
		//
		protected bool LoadOnNextSelect;
		/// <summary>
		/// MinValue makes the first Select always run Update.
		/// </summary>
		private DateTime _lastUpdate = DateTime.MinValue;
		protected string Namespace;
		protected string SelectStatement = "select";

		protected IDataReader Reader;

		//
		// Constructors
		//

		protected PluginModel()
		{
			// The full type name is the key under which config and statements are registered with
			// the data plugin.
			Namespace = GetType().FullName;
		}

		/// <summary>
		/// Set only by the database open and close handlers; while false, Select returns an empty
		/// list and Lookup returns null.
		/// </summary>
		public bool Available
		{
			get;
			private set;
		}

		[Requirement]
		public IPluginAuth PluginAuth
		{
			protected get;
			set;
		}

		[Requirement]
		public IPluginDirectData PluginDirectData
		{
			protected get;
			set;
		}

		[Requirement]
		public IPluginModelFacade PluginModelFacade
		{
			protected get;
			set;
		}

		[Requirement]
		public IPluginModelFacadeUnsafe PluginModelFacadeUnsafe
		{
			protected get;
			set;
		}

		//
		// Events
		//
		public event EventHandler<TypedEnumerableEventArgs<TObject>> Created;

		public event EventHandler<TypedEnumerableEventArgs<TObject>> Deleted;

		public event EventHandler InitialLoadComplete;

		public virtual void Load()
		{
			// TryEnter without a timeout, so Load throws at once if any other thread holds the
			// lock.
			if (!Monitor.TryEnter(BaseDictionary))
				throw new SynchronizationLockException("Impossible Load: " + typeof(TObject).Name + " - Couldn't get lock.");

			try
			{
				Update();
				_lastUpdate = DateTime.Now;
			}
			finally
			{
				Monitor.Exit(BaseDictionary);
			}
		}

		public override void Stop()
		{
			if (Reader != null && !Reader.IsClosed)
				Reader.Close();
		}

		public virtual List<TObject> Select(Predicate<TObject> p)
		{
			return Select()
				.FindAll(p);
		}

		public virtual List<TObject> Select()
		{
			if (!Available)
				return new List<TObject>();

			if (!Monitor.TryEnter(BaseDictionary, _MAX_WAIT))
				throw new SynchronizationLockException("Impossible Select: " + typeof(TObject).Name + " - Couldn't get lock.");

			try
			{
				// Refreshes when flagged or when the cache is older than ten minutes; e.g. last
				// update at 10:00 and a Select at 10:11 runs Update.
				if (LoadOnNextSelect || _lastUpdate.AddMinutes(10) < DateTime.Now)
				{
					LoadOnNextSelect = false;
					Update();
					_lastUpdate = DateTime.Now;
				}

				// Returns a copy, so callers can enumerate it after the lock is released.
				return new List<TObject>(BaseDictionary.Values);
			}
			finally
			{
				Monitor.Exit(BaseDictionary);
			}
		}

		public virtual bool Delete(params TObject[] objects)
		{
			throw new NotSupportedException();
		}

		public virtual bool ExecuteAllowDeletePredicate(params TObject[] objects)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Subclasses override this to build an object from the current row with the Read helpers;
		/// the default needs a public parameterless constructor.
		/// </summary>
		protected virtual TObject RowToObject()
		{
			return (TObject)Activator.CreateInstance(typeof(TObject));
		}

		protected virtual object[] ObjectToInsertParams(TObject position)
		{
			return new object[0];
		}

		protected virtual void Update()
		{
			try
			{
				List<TObject> created = new List<TObject>();

				// Stored in a field so the Read helpers and Stop can reach the open reader.
				Reader = new DataTableReader(PluginDirectData.ExecuteRead(Namespace, SelectStatement, LastId));
				int colId = Reader.GetOrdinal(ColumnId);
				// An empty column name turns the column off (-1), and the creation fields are then
				// left untouched.
				int colUserCreation = string.IsNullOrEmpty(ColumnUserCreation) ? -1 : Reader.GetOrdinal(ColumnUserCreation);
				int colTimeCreation = string.IsNullOrEmpty(ColumnTimeCreation) ? -1 : Reader.GetOrdinal(ColumnTimeCreation);
				while (Reader.Read())
				{
					int id = Reader.GetInt32(colId);

					// Rows whose id is already cached are skipped, so cached objects are never
					// refreshed here.
					TObject obj = RowToObject();
					if (BaseDictionary.ContainsKey(id))
						continue;

					obj.Id = id;
					BaseDictionary.Add(obj.Id, obj);
					LastId = Math.Max(LastId, id);
					created.Add(obj);

					if (colUserCreation >= 0)
						obj.UserCreation = Read<User>(colUserCreation);

					if (colTimeCreation >= 0)
						obj.TimeCreation = ReadDateTime(colTimeCreation);

					AfterSelect(obj);
				}

				Reader?.Close();

				if (created.Count > 0)
				{
					// On the main thread, handlers run right away while the caller still holds the
					// lock; on any other thread they run later on a pool thread.
					if (Util.IsMainThread())
					{
						OnCreated(created);
					}
					else
					{
						ThreadPool.QueueUserWorkItem(s =>
						{
							OnCreated(created);
						});

					}
				}
				UpdateDependedData();
			}
			finally
			{
				// Runs even when reading throws, so the reader is never left open and Stop sees
				// null afterwards.
				Reader?.Close();
				Reader = null;
			}
		}

		protected virtual void AfterInsert(TObject position)
		{
		}

		protected virtual void AfterSelect(TObject position)
		{
		}

		protected virtual void BeforeInsert(TObject obj)
		{
		}

		protected virtual void UpdateDependedData()
		{
		}

		protected void OnCreated(IEnumerable<TObject> objects)
		{
			Created?.Invoke(this, new TypedEnumerableEventArgs<TObject>(objects));
		}

		protected void OnDeleted(IEnumerable<TObject> objects)
		{
			Deleted?.Invoke(this, new TypedEnumerableEventArgs<TObject>(objects));
		}

		protected void OnInitialLoadComplete()
		{
			InitialLoadComplete?.Invoke(this, EventArgs.Empty);
		}

		private void PluginModel_DatabaseClosed(object sender, EventArgs e)
		{
			Available = false;
		}

		private void PluginModel_DatabaseOpened(object sender, EventArgs e)
		{
			// Waits a random 0–999 ms, then loads through the facade and raises
			// InitialLoadComplete.
			if (AutoLoad)
			{
				ThreadPool.QueueUserWorkItem(a =>
				{
					Thread.Sleep(_Random.Next(_LOAD_WAIT));
					PluginModelFacade.Select<TObject>();
					OnInitialLoadComplete();
				});
			}

			Available = true;
		}

		//
		// IPluginModel<TObject> implementation
		//

		public void Insert(params TObject[] objects)
		{
			Check(objects);

			// Rejects objects that are already persisted and present in the cache.
			if (objects.Any(o => o.IsPersisted && BaseDictionary.ContainsKey(o.Id)))
				throw new ArgumentException("Das Feld darf keine bereits gespeicherten Objekte enthalten.");

			List<TObject> created = new List<TObject>();
			// With an ambient transaction, ids are assigned now, but the cache and Created wait
			// for the transaction's outcome.
			Transaction currentTransaction = Transaction.Current;
			if (currentTransaction != null)
			{
				currentTransaction
					.TransactionCompleted += (sender, e) =>
											 {
												 InsertTransactionCompleted(e, created);
											 };
			}

			try
			{
				Monitor.Enter(BaseDictionary);

				foreach (TObject obj in objects)
					BeforeInsert(obj);

				List<object> parameters = new List<object>();
				foreach (TObject obj in objects)
					parameters.AddRange(CreateInsertParameters(obj));

				// The return value is used as the id of the first new row; e.g. 41 for three
				// objects gives ids 41, 42 and 43 in array order.
				int index = PluginDirectData.ExecuteNonQuery(Namespace, InsertStatement, parameters.ToArray());

				foreach (TObject obj in objects)
				{
					obj.Id = index++;
					obj.TimeCreation = DateTime.Now;
					created.Add(obj);
				}
			}
			finally
			{
				Monitor.Exit(BaseDictionary);
			}

			// Without a transaction, the objects enter the cache and Created fires immediately.
			if (currentTransaction == null)
				CompleteInsert(created.ToArray());
		}

		private IEnumerable<object> CreateInsertParameters(TObject obj)
		{
			object[] parameters = ObjectToInsertParams(obj);

			// The creating user is appended as the last parameter; if none is set, the current
			// user is used and also stored on the object.
			if (ColumnUserCreation != String.Empty)
			{
				int oldLength = parameters.Length;
				Array.Resize(ref parameters, oldLength + 1);
				if (obj.UserCreation != null)
				{
					parameters[oldLength] = obj.UserCreation;
				}
				else
				{
					User currentUser = PluginAuth.Current;
					parameters[oldLength] = currentUser;
					obj.UserCreation = currentUser;
				}
			}

			return parameters;
		}

		public TObject Lookup(int id)
		{
			if (!Available)
				return null;

			// First read without the lock; on a miss, the value is checked again under the lock,
			// then an Update is tried.
			BaseDictionary.TryGetValue(id, out TObject result);
			if (result != null)
				return result;

			if (Monitor.TryEnter(BaseDictionary, _MAX_WAIT))
			{
				BaseDictionary.TryGetValue(id, out result);
				if (result != null)
				{
					// Released by hand here because the try/finally starts only after this check.
					Monitor.Exit(BaseDictionary);
					return result;
				}

				try
				{
					Update();
					_lastUpdate = DateTime.Now;
					// Throws KeyNotFoundException if the id is still absent after Update.
					return BaseDictionary[id];
				}
				finally
				{
					Monitor.Exit(BaseDictionary);
				}
			}
			else
			{
				throw new SynchronizationLockException("Impossible Lookup: " + typeof(TObject).Name + " with id " + id);
			}
		}

		protected void Check(TObject[] objects)
		{
			Condition.ArgumentIsNotNull(objects, nameof(objects));
			Condition.ArgumentsAreNotEmpty(objects, nameof(objects));
			Condition.ArgumentsAreNotNull(objects, nameof(objects));
			Condition.ArgumentsAreDistinct(objects, nameof(objects));
		}

		protected void Load<T>()
			where T : class, IUserCreatedObject
		{
			PluginModelFacadeUnsafe.Load<T>();
		}

		protected T Lookup<T>(int id)
			where T : class, IUserCreatedObject
		{
			return PluginModelFacadeUnsafe.Lookup<T>(id);
		}

		/// <summary>
		/// Treats the column as a foreign key and resolves it through the facade; DBNull gives
		/// null.
		/// </summary>
		protected T Read<T>(int column)
			where T : class, IUserCreatedObject
		{
			return ReadNull(column)
					   ? null
					   : this.Lookup<T>(Reader.GetInt32(column));
		}

		protected bool ReadBool(int column)
		{
			// bool.Parse on the text value; a DBNull column reaches it as null and throws.
			return bool.Parse(ReadString(column));
		}

		protected byte ReadByte(int column)
		{
			return Reader.GetByte(column);
		}

		protected DateTime ReadDateTime(int column)
		{
			return Reader.GetDateTime(column);
		}

		protected DateTime ReadDateTime(int column, DateTime @default)
		{
			return Reader.IsDBNull(column) ? @default : Reader.GetDateTime(column);
		}

		protected decimal ReadDecimal(int column)
		{
			return Reader.GetDecimal(column);
		}

		protected T ReadEnum<T>(int column)
		{
			return ReadString(column)
				.Parse<T>();
		}

		protected Guid ReadGuid(int column)
		{
			return Reader.GetGuid(column);
		}

		protected int ReadInt(int column)
		{
			return Reader.GetInt32(column);
		}

		protected bool ReadNull(int column)
		{
			return Reader.IsDBNull(column);
		}

		protected bool? ReadNullableBool(int column)
		{
			return ReadNull(column)
					   ? (bool?)null
					   : bool.Parse(ReadString(column));
		}

		protected DateTime? ReadNullableDateTime(int column)
		{
			return Reader.IsDBNull(column)
					   ? (DateTime?)null
					   : Reader.GetDateTime(column);
		}

		protected int? ReadNullableInt(int column)
		{
			return Reader.IsDBNull(column)
					   ? (int?)null
					   : Reader.GetInt32(column);
		}

		protected short ReadShort(int column)
		{
			return Reader.GetInt16(column);
		}

		protected string ReadString(int column)
		{
			return ReadNull(column)
					   ? null
					   : Reader.GetString(column);
		}

		protected object ReadValue(int column)
		{
			return Reader.GetValue(column);
		}

		/// <summary>
		/// On rollback, ids are reset to 0 so the objects count as unsaved again.
		/// </summary>
		private void CancelInsert(IEnumerable<TObject> created)
		{
			foreach (TObject obj in created)
				obj.Id = 0;
		}

		private void CompleteInsert(TObject[] created)
		{
			try
			{
				Monitor.Enter(BaseDictionary);
				foreach (TObject obj in created)
				{
					if (!BaseDictionary.ContainsKey(obj.Id))
					{
						BaseDictionary.Add(obj.Id, obj);
						// E.g. LastId 40 with new ids 41 and 42 advances it to 42; id 45 leaves it
						// at 40 and forces an Update on the next Select.
						if (obj.Id == LastId + 1)
						{
							LastId++;
						}
						else
						{
							LoadOnNextSelect = true;
						}

						AfterInsert(obj);
					}
				}
			}
			finally
			{
				Monitor.Exit(BaseDictionary);
			}

			// Raised after the lock is released.
			OnCreated(created);
		}

		private void InsertTransactionCompleted(TransactionEventArgs transactionEvent, IEnumerable<TObject> created)
		{
			if (transactionEvent.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
				CompleteInsert(created.ToArray());
			else
				CancelInsert(created);
		}

		public override void Init()
		{
			XmlDocument xml = new XmlDocument();
			// Config must hold XML before Init runs; the config is registered before the event
			// handlers are attached.
			xml.LoadXml(Config);
			PluginDirectData.AddConfig(Namespace, xml);
			SetupAdditionalConfiguration(xml);

			PluginDirectData.DatabaseOpened += PluginModel_DatabaseOpened;
			PluginDirectData.DatabaseClosed += PluginModel_DatabaseClosed;
		}

		protected virtual void SetupAdditionalConfiguration(XmlDocument xml)
		{
		}
	}
}
