/*
 * Adds deletion to the cached model, and deletions are tracked by a deletion id in the same way
 * LastId tracks inserts. Delete validates the objects, optionally asks the allow_delete statement,
 * runs the delete statement and marks each object deleted with the current user. Update also reads
 * the deletion columns, so deletions already stored in the database are applied to cached objects
 * and reported through Deleted. With DelayedDelete set, those deletions are queued and applied
 * only after the reader is closed.
 */
using MelnoFen.Kernel.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml;

namespace LanvaVan.MelnoFen.Lib
{
	public abstract class PluginModelDeletable<TObject> : PluginModel<TObject>
														  where TObject : class, IUserDeletableObject
	{
		protected string AllowDeleteStatement = "allow_delete";
		protected string ColumnDeletionId = "id_deletion";
		protected string ColumnTimeDeletion = "time_deletion";
		protected string ColumnUserDeletion = "user_deletion";
		protected string DeleteStatement = "delete";
		protected bool DelayedDelete;
		/// <summary>
		/// Holds deletions found during Update until the reader is closed.
		/// </summary>
		private readonly Queue<DelayedDeleteParams> _delayedObjekt = new Queue<DelayedDeleteParams>();
		/// <summary>
		/// Highest deletion id seen; passed to the select statement next to LastId.
		/// </summary>
		private int _idDeletion;
		/// <summary>
		/// How often the object is repeated as a parameter of the allow_delete statement; set from
		/// the config mappings.
		/// </summary>
		private int _numberOfParameterAllowDeletionStatement = 1;

		/// <summary>
		/// Judges the scalar result of the allow_delete statement for each object.
		/// </summary>
		protected Predicate<object> AllowDeletePredicate;

		public sealed override bool Delete(params TObject[] objects)
		{
			Check(objects);

			// An id of 0 or less marks an object that was never saved or whose insert was rolled
			// back.
			if (objects.Any(o => o.Id <= 0))
				throw new ArgumentException("Das Feld enthält ein Objekt, das noch nicht gespeichert wurde.");

			if (objects.Any(o => !o.IsDeletable))
				throw new ArgumentException("Das Feld enthält ein Objekt, das nicht (als) gelöscht (markiert) werden kann.");

			if (AllowDeletePredicate != null &&
				objects.Any(obj => !AllowDeletePredicate(PluginDirectData.ExecuteScalar(Namespace, AllowDeleteStatement, GetAllowDeletionParameters(obj)))))
				throw new ArgumentException("Das Feld enthält ein Objekt, das die Löschbedingungen (AllowDeletePredicate) nicht erfüllt");

			User currentUser = PluginAuth.Current;
			List<object> parameters = new List<object>();
			foreach (TObject obj2 in objects)
			{
				// Two parameters per object: the object and the deleting user.
				parameters.AddRange(new object[] { obj2, currentUser });
			}

			int firstDeleteId = PluginDirectData.ExecuteNonQuery(Namespace, DeleteStatement, parameters.ToArray());

			// Deletion ids are consecutive from the returned value in array order; e.g. with
			// _idDeletion 6, a return of 7 advances it, while 9 sets LoadOnNextSelect.
			foreach (KeyValuePair<int, TObject> kvp in objects.ToDictionary(obj => firstDeleteId++))
			{
				int id = kvp.Key;
				TObject obj = kvp.Value;

				obj.Delete(currentUser);

				if (id == _idDeletion + 1)
					_idDeletion++;
				else
					LoadOnNextSelect = true;
			}

			OnDeleted(objects);
			// True only if every object reports itself deleted.
			return objects.All(o => o.IsDeleted);
		}

		private object[] GetAllowDeletionParameters(TObject obj)
		{
			TObject[] result = new TObject[_numberOfParameterAllowDeletionStatement];
			for (int i = 0; i < result.Length; i++)
				result[i] = obj;
			return result;
		}

		public sealed override bool ExecuteAllowDeletePredicate(params TObject[] objects)
		{
			if (AllowDeletePredicate == null)
				return true;

			Check(objects);

			return objects.All(obj => AllowDeletePredicate(PluginDirectData.ExecuteScalar(Namespace, AllowDeleteStatement, GetAllowDeletionParameters(obj))));
		}

		protected sealed override void SetupAdditionalConfiguration(XmlDocument xml)
		{
			Config config = new Config(xml);
			if (config.StatementExists(AllowDeleteStatement))
			{
				DataTypeMapping[] mappings = config.GetDataTypeMappings(AllowDeleteStatement);
				// With a single mapping, the count stays at 1.
				if (mappings.AreMultiple())
					_numberOfParameterAllowDeletionStatement = mappings.Length;
			}
		}

		protected sealed override void Update()
		{
			try
			{
				List<TObject> created = new List<TObject>();
				List<TObject> deleted = new List<TObject>();

				Reader = new DataTableReader(PluginDirectData.ExecuteRead(Namespace, SelectStatement, LastId, _idDeletion));
				int colId = Reader.GetOrdinal(ColumnId);
				// Unlike the base class, the creation columns must exist here.
				int colUserCreation = Reader.GetOrdinal(ColumnUserCreation);
				int colTimeCreation = Reader.GetOrdinal(ColumnTimeCreation);
				while (Reader.Read())
				{
					int id = Reader.GetInt32(colId);

					TObject obj;
					if (!BaseDictionary.ContainsKey(id))
					{
						obj = RowToObject();
						if (BaseDictionary.ContainsKey(id))
							break;

						obj.Id = id;
						BaseDictionary.Add(id, obj);
						LastId = Math.Max(LastId, id);
						created.Add(obj);

						obj.UserCreation = Read<User>(colUserCreation);
						obj.TimeCreation = ReadDateTime(colTimeCreation);

						AfterSelect(obj);
					}
					else
					{
						// Rows for cached objects still matter, because they may carry a new
						// deletion.
						obj = BaseDictionary[id];
					}

					// A deletion is applied only when the deletion id is set and the object is not
					// already deleted.
					if (!Reader.IsDBNull(Reader.GetOrdinal(ColumnDeletionId)) && !obj.IsDeleted)
					{
						int deletionId = Reader.GetInt32(Reader.GetOrdinal(ColumnDeletionId));
						int userDeletion = Reader.GetInt32(Reader.GetOrdinal(ColumnUserDeletion));
						DateTime timeDeletion = Reader.GetDateTime(Reader.GetOrdinal(ColumnTimeDeletion));

						if (DelayedDelete)
							_delayedObjekt.Enqueue(new DelayedDeleteParams(obj, userDeletion, timeDeletion));
						else
						{
							User user = Kernel.GetPlugin<IPluginModel<User>>().Lookup(userDeletion);
							obj.Delete(user, timeDeletion);
						}

						// Advanced for every applied deletion, and the object is reported in
						// Deleted.
						_idDeletion = Math.Max(_idDeletion, deletionId);
						deleted.Add(obj);
					}
				}

				Reader?.Close();

				if (DelayedDelete)
				{
					while (_delayedObjekt.Count > 0)
					{
						DelayedDeleteParams parameter = _delayedObjekt.Dequeue();
						User user = Kernel.GetPlugin<IPluginModel<User>>().Lookup(parameter.UserDeletion);
						parameter.Obj.Delete(user, parameter.TimeDeletion);
					}
				}

				// Created and Deleted follow the same threading rule as in the base Update.
				if (created.Count > 0)
				{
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
				if (deleted.Count > 0)
				{
					if (Util.IsMainThread())
					{
						OnDeleted(deleted);
					}
					else
					{
						ThreadPool.QueueUserWorkItem(s =>
						{
							OnDeleted(deleted);
						});

					}
				}

				UpdateDependedData();
			}
			finally
			{
				Reader?.Close();
				Reader = null;
			}
		}

		//
		// Nested Types
		//
		private class DelayedDeleteParams
		{
			public DelayedDeleteParams(TObject obj, int userDeletion, DateTime timeDeletion)
			{
				Obj = obj;
				UserDeletion = userDeletion;
				TimeDeletion = timeDeletion;
			}

			public TObject Obj
			{
				get;
			}

			public DateTime TimeDeletion
			{
				get;
			}

			public int UserDeletion
			{
				get;
			}
		}
	}
}
