using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using MySql.Data.MySqlClient;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Interfaces;
using System.Data;

namespace LanvaVan.MelnoFen.Lib {
    /// <summary>
    /// Implements the tags for an arbitrary kind of targets.
    /// </summary>
    /// <typeparam name="T">The type of the tag targets.</typeparam>
    public abstract class PluginTagging<T> : Plugin, IPluginTagging<T> where T:class, IIdObject {

		/// <summary>
		/// XML text parsed by Init and registered with the data plugin under Namespace; must be set
		/// before Init runs.
		/// </summary>
		protected string Config;
		protected string Namespace;

		/// <summary>
		/// Statement names looked up in the registered config, not SQL text.
		/// </summary>
		protected string DeleteStatement = "delete";
		protected string InsertStatement = "insert";
		protected string SelectStatement = "select";

		/// <summary>
		/// Cache keyed by target ID; each list holds that target's tags, deleted ones included.
		/// </summary>
		private readonly Dictionary<int,List<Tag<T>>> _tags = new Dictionary<int,List<Tag<T>>>();
		private DateTime _lastUpdate = DateTime.MinValue;

        /// <summary>
        /// Highest tag ID and deletion ID seen so far; Load passes them to the select so that later
        /// loads can be incremental.
        /// </summary>
        private int _lastTag;
		private int _lastTagDeletion;

        protected PluginTagging(){}

		/// <summary>
        /// Gets the actual target objects of the given IDs.
		/// </summary>
		/// <param name="ids">an array of target IDs</param>
		/// <returns>a list of target objects</returns>
		protected abstract List<T> GetTargets(params int[] ids);

		/// <summary>
		/// Gets a plugin that implements <see cref="IPluginAuth"/>.
		/// </summary>
		[Requirement]
		public IPluginAuth PluginAuth { get; set; }

		/// <summary>
		/// Gets a plugin that implements <see cref="IPluginDirectData"/>.
		/// </summary>
		[Requirement]
        public IPluginDirectData PluginDirectData { get; set; }

		/// <summary>
		/// Gets a plugin that implements <see cref="IPluginModelFacade"/>.
		/// </summary>
		[Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

		/// <summary>
		/// Deletes a set of tags.
		/// </summary>
		/// <param name="tags">an array of tags</param>
        public void Delete(params Tag<T>[] tags) {

            // Rejects null, empty, or already deleted tags before anything is written to the
            // database.
            Condition.ArgumentIsNotNull(tags, nameof(tags));
            Condition.ArgumentsAreNotEmpty(tags, nameof(tags));
            Condition.ArgumentsAre(tags, t => !t.IsDeleted, nameof(tags));

            User user = PluginAuth.Current;

            if (user == null) {
                throw new InvalidOperationException("Es ist kein Benutzer angemeldet.");
            }

            // Each tag contributes two parameters, the tag and the current user, so two tags yield
            // four parameters in one call.
            PluginDirectData.ExecuteNonQuery(Namespace, DeleteStatement, tags.SelectMany(ToDeletionParams).ToArray<object>());

            // In-memory tags are marked deleted only after the database call returns, so a failing
            // call leaves them unchanged.
            foreach (Tag<T> tag in tags) {
                tag.Delete(user);
            }
        }

		public void ReLoadAsync() {
			// Resetting both watermarks makes the next Load read every row again instead of only
			// newer ones.
			_tags.Clear();
			_lastTag = 0;
			_lastTagDeletion = 0;
			ThreadPool.QueueUserWorkItem(a => Load());
		}

		/// <summary>
		/// Gets the tags for a specified target and kind.
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <param name="kind">the kind of the tag</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> Get(T target, string kind) {
			Condition.ArgumentIsNotNull(target, nameof(target));
			Condition.ArgumentIsNotNull(kind, nameof(kind));

			return Get(target, t => t.Kind.Equals(kind));
		}

		/// <summary>
		/// Gets all tags of the specified kind.
		/// </summary>
		/// <param name="kind">the kind of the tag</param>
		/// <param name="bindTarget">a value indicating whether to bind the target property of the resulting tags</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> Get(string kind, bool bindTarget) {

			Condition.ArgumentIsNotNull(kind, nameof(kind));

			// The cache is reloaded synchronously when the last load is more than ten minutes old;
			// a load at 9:00 is refreshed by the first call after 9:10.
			if (_lastUpdate.AddMinutes(10) < DateTime.Now) {
				Load();
			}

			List<Tag<T>> tags = new List<Tag<T>>();

			foreach (List<Tag<T>> taglist in _tags.Values) {
				foreach (Tag<T> tag in taglist) {
					if (tag.Kind.Equals(kind)) {
						tags.Add(tag);
					}
				}
			}

			if (bindTarget) {

				// Only tags without a bound target are resolved, so targets that are already bound
				// are not fetched again.
				int[] targetArray = (from t in tags where t.Target==null select t.TargetId).ToArray();

				if (targetArray.Any()) {

					foreach (T target in GetTargets(targetArray.ToArray<int>())) {

						// Copies the loop variable so that the lambda below captures this
						// iteration's target.
						T localTarget = target;

						// ToList materializes the matches before Target is assigned on each of
						// them.
						foreach (Tag<T> tag in tags.Where(tag => tag.TargetId==localTarget.Id).ToList<Tag<T>>()) {
							tag.Target = localTarget;
						}
					}
				}
			}

			return tags;
		}

		/// <summary>
		/// Gets all tags of a specified target
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> GetAll(T target) {
			Condition.ArgumentIsNotNull(target, nameof(target));

			return Get(target, t => true);
		}

		/// <summary>
		/// Gets a list of tags that match the specified target and kind, filtered by a lambda expression.
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <param name="kind">the kind of the tag</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> GetAvailable(T target, string kind) {
			return Get(target, kind).Available().ToList();
		}

		/// <summary>
		/// Gets a list of tags that match the specified kind, filtered by a lambda expression.
		/// </summary>
		/// <param name="kind">the kind of the target</param>
		/// <param name="bindTarget">a value indicating whether to bind the target property of the resulting tags</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> GetAvailable(string kind, bool bindTarget) {
			return Get(kind, bindTarget).Available().ToList();
		}

		/// <summary>
		/// Initializes the plugin. 
		/// </summary>
        public override void Init() {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Config);
            PluginDirectData.AddConfig(Namespace, doc);
            PluginDirectData.DatabaseOpened += new EventHandler(PluginModel_DatabaseOpened);
        }

		/// <summary>
		/// Inserts a set of tags.
		/// </summary>
		/// <param name="tagParams">an array of tags that should be inserted</param>
		/// <returns>a list of tags</returns>
		public List<Tag<T>> Set(params TagParams<T>[] tagParams) {
			// Every entry needs a target and a non-blank kind; a single bad entry rejects the
			// whole batch before any insert.
			if (tagParams.HasAnyElementIsNull() || tagParams.Any(p => p.Target == null || String.IsNullOrWhiteSpace(p.Kind))) {
				throw new ArgumentException(nameof(tagParams));
			} else {

				// The returned value is taken as the ID of the first inserted row, and the IDs
				// that follow are assumed to be consecutive: with 3 params and 41 returned, the
				// tags get 41, 42 and 43.
				int id = PluginDirectData.ExecuteNonQuery(Namespace
					, InsertStatement
                    , (tagParams.SelectMany(ToInsertParams)).ToArray<object>()
				);

				// Tags are stamped with the local current time, not a time read back from the
				// database.
				var tags = tagParams.Select(p => new Tag<T>(id++, p.Target, p.Kind, p.Value, PluginAuth.Current, DateTime.Now)).ToList();

				foreach (Tag<T> tag in tags) {
					if (!_tags.ContainsKey(tag.Target.Id)) {
						_tags.Add(tag.Target.Id, new List<Tag<T>>());
					}
					_tags[tag.Target.Id].Add(tag);
				}
				return tags;
			}
		}

		/// <summary>
		/// Inserts a tag.
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <param name="kind">the kind of the tag</param>
		/// <param name="value">the value of the tag</param>
		/// <returns>the tag</returns>
		public Tag<T> Set(T target, string kind, string value) {
			Condition.ArgumentIsNotNull(target, nameof(target));
			Condition.ArgumentIsNotNull(kind, nameof(kind));
			// Insert parameters read PluginAuth.Current.Id, so a missing user has to be rejected
			// before the insert.
			Condition.IsValidOperationIf(PluginAuth.Current!=null, "Es ist kein Benutzer angemeldet.");

			User user = PluginAuth.Current;

			Tag<T> tag = new Tag<T>(
				PluginDirectData.ExecuteNonQuery(Namespace, InsertStatement, target, kind, value, user)
				, target, kind, value, user, DateTime.Now
			);

			if (!_tags.ContainsKey(target.Id)) {
				_tags.Add(target.Id, new List<Tag<T>>());
			}

			_tags[target.Id].Add(tag);

			return tag;
		}

		/// <summary>
		/// Gets all tags of the specified target, filtered by the specified lambda expression.
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <param name="kindSelector">a lambda expression for evaluation of the tag kind</param>
		/// <returns>a list of tags</returns>
        private List<Tag<T>> Get(T target, Func<Tag<T>,bool> kindSelector) {

            // Same ten-minute staleness rule as the kind-based Get.
            if (_lastUpdate.AddMinutes(10) < DateTime.Now) {
                Load();
            }

            if (!_tags.ContainsKey(target.Id)) {
                return new List<Tag<T>>();
            }

            List<Tag<T>> selectedTags = new List<Tag<T>>();

            foreach (Tag<T> tag in _tags[target.Id]) {
                // Binds the caller's target instance onto every cached tag of that ID, including
                // ones the selector filters out.
                tag.Target = target;
                if (kindSelector(tag)) {
                    selectedTags.Add(tag);
                }
            }

            return selectedTags;
		}

		/// <summary>
		/// Loads tags from the database.
		/// </summary>
		private void Load() {
			// Locks the cache so that loads started from the thread pool and synchronous loads do
			// not interleave.
			lock (_tags) {
				IDataReader reader = null;
				try {
					reader = new DataTableReader(PluginDirectData.ExecuteRead(Namespace, SelectStatement
						, _lastTag
						, _lastTagDeletion
					));

					int ordId = reader.GetOrdinal("id");
					int ordTarget = reader.GetOrdinal("target");
					int ordKind = reader.GetOrdinal("kind");
					int ordValue = reader.GetOrdinal("value");
					int ordUser = reader.GetOrdinal("user_creation");
					int ordTimeCreation = reader.GetOrdinal("time_creation");

					while (reader.Read()) {
						int id = reader.GetInt32(ordId);
						int targetId = reader.GetInt32(ordTarget);
						string kind = reader.GetString(ordKind);
						string value = reader.GetString(ordValue);
						int userId = reader.GetInt32(ordUser);
						DateTime timeCreation = reader.GetDateTime(ordTimeCreation);

						User user = PluginModelFacade.Lookup<User>(userId);

						if (!_tags.ContainsKey(targetId)) {
							_tags.Add(targetId, new List<Tag<T>>());
						}

						// Rows already cached are not duplicated; they are only re-checked for
						// deletion below.
						var tag = _tags[targetId].Find(o => o.Id.Equals(id));

						if (tag == null) {
							tag = new Tag<T>(id, targetId, kind, value, user, timeCreation);
							_tags[targetId].Add(tag);
						}

						// Watermarks only ever grow, so the next select begins after the newest
						// tag and deletion already seen.
						_lastTag = Math.Max(_lastTag,id);
						_lastTagDeletion = Math.Max(_lastTagDeletion,LoadDeletion(tag,reader));
					}
				}
				finally {
					if (reader!=null && !reader.IsClosed) {
						reader.Close();
					}
				}
				// Set only after a successful read; if the read throws, the next Get tries again.
				_lastUpdate = DateTime.Now;
			}
		}

		/// <summary>
		/// Returns the deletion ID of the row, or 0 when the row has none. The tag is deleted only
		/// if it is still deletable, which keeps a tag that is already deleted from being deleted
		/// twice.
		/// </summary>
		private int LoadDeletion(IUserDeletableObject o, IDataRecord reader) {
			if (o==null) {
				throw new ArgumentNullException(nameof(o));
			}
			if (reader==null) {
				throw new ArgumentNullException(nameof(reader));
			}
			int idDeletionId = reader.GetOrdinal("id_deletion");
			if (reader.IsDBNull(idDeletionId)) {
				return 0;
			}
			int userDeletionId = reader.GetOrdinal("user_deletion");
			int timeDeletionId = reader.GetOrdinal("time_deletion");
			int id = reader.GetInt32(idDeletionId);
			if (!o.IsDeletable) {
				return id;
			}
			int userId = reader.GetInt32(userDeletionId);
			DateTime time = reader.GetDateTime(timeDeletionId);
			User user = PluginModelFacade.Lookup<User>(userId);
			o.Delete(user,time);
			return id;
		}

        /// <summary>
        /// Passes the tag as the first object and the current user as the second object to the calling method.
        /// </summary>
        /// <param name="tag">an instance of type <see cref="Tag"/></param>
        /// <returns>an instance of <see cref="IEnumerable&lt;object&gt;"/> containing the tag and the user</returns>
        private IEnumerable<object> ToDeletionParams(Tag<T> tag) {
            return new object[] { tag, PluginAuth.Current };
        }

		/// <summary>
		/// Passes the tag target ID, the tag kind, the tag value and the current user ID to the calling method.
		/// </summary>
		/// <param name="tagParams">an instance of type <see cref="TagParams"/></param>
		/// <returns>an instance of <see cref="IEnumerable&lt;object&gt;"/>containing the tag target, the tag kind, the tag value and the user</returns>
		private IEnumerable<object> ToInsertParams(TagParams<T> tagParams) {
			return ToInsertParams(tagParams.Target,tagParams.Kind,tagParams.Value);
		}

		/// <summary>
		/// Passes the tag target ID, the tag kind, the tag value and the current user ID to the calling method.
		/// </summary>
		/// <param name="target">the tag target</param>
		/// <param name="kind">the kind of the tag</param>
		/// <param name="value">the value of the tag</param>
		/// <returns>an instance of <see cref="IEnumerable&lt;object&gt;"/> containing the tag target, the tag kind, the tag value and the user</returns>
		private IEnumerable<object> ToInsertParams(T target, string kind, string value) {
            // Stores the target ID and the user ID, not the objects themselves; throws if no user
            // is signed in.
            return new object[] { target.Id, kind, value, PluginAuth.Current.Id };
		}

		/// <summary>
		/// Loads objects after the database is opened.
		/// </summary>
		/// <param name="sender">the object which calls this method</param>
		/// <param name="e">the event args</param>
        private void PluginModel_DatabaseOpened(object sender, EventArgs e) {
            // Loads in the background so that the event that opened the database is not blocked.
            ThreadPool.QueueUserWorkItem(a => Load());
		}
	}
}
