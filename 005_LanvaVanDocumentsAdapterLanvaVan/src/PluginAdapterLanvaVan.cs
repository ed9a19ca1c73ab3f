/*
 * Stores documents and folders in a database through named SQL statements from an embedded XML
 * config, which Start registers under the plugin's full type name and every query call passes
 * back. A setting read after the initial model load switches all document statements and the row
 * layout between a standard and an external-DMS variant, held in static fields shared by every
 * instance. Create writes a document in three stages inside one transaction: an insert that yields
 * the id, the descriptive data, then the content in packages. GetFolders builds the folder tree,
 * and GetDocumentInfo, GetDocumentInfos and ExistsHash keep only documents whose folder appears in
 * it.
 */
using MelnoFen.Kernel.Attributes;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using LanvaVan.Base.Lib;
using LanvaVan.Documents.Lib;
using LanvaVan.Documents.AdapterLanvaVan.Properties;
using System.Xml;

namespace LanvaVan.Documents.AdapterLanvaVan
{
	public sealed class PluginAdapterLanvaVan : global::MelnoFen.Kernel.Classes.Plugin, IPluginAdapterLanvaVan
	{
		private readonly string _ns;

		/// <summary>
		/// Static, so the mode chosen by one instance's setting observer applies to every instance;
		/// it stays false until that observer has run.
		/// </summary>
		private static bool _isExternalDmsInUse;

		/// <summary>
		/// Statement names from the registered config; the settings observer swaps all five
		/// together, so the statements and the column layout in DataRowToDocumentInfo always belong
		/// to the same mode.
		/// </summary>
		private static string _selectDocumentInfo = "select_document_info";

		private static string _selectDocumentInfoWhereIdGreaterThan = "select_document_info_where_id_greater_than";

		private static string _selectDocumentInfoById = "select_document_info_by_id";

		private static string _selectDocumentInfoByFolder = "select_document_info_by_folder";

		private static string _insertDocumentInfo = "create_document";

		public PluginAdapterLanvaVan()
		{
			// The full type name is the key under which Start registers the config and by which
			// every statement name is resolved.
			_ns = GetType().FullName;
		}

		public bool IsDefault => true;

		public string Name => "LanvaVan";

		[Requirement]
		public IPluginAuth PluginAuth { get; set; }

		[Requirement]
		public IPluginDirectData PluginDirectData { get; set; }

		[Requirement]
		public IPluginModelFacade PluginModelFacade { get; set; }

		[Requirement]
		public IPluginSettingsManagement PluginSettingsManagement { get; set; }

		/// <summary>
		/// Set only when the accounting-unit initial load completes; CreateData and
		/// DataRowToDocumentInfo convert amounts through it, so they depend on that load having
		/// finished.
		/// </summary>
		public IAccountingUnit DefaultAccountingUnit { get; set; }

		public override void Start()
		{
			var config = new XmlDocument();
			// Start has to run before any query, since every statement is looked up in this
			// config.
			config.LoadXml(Resources.Config);
			PluginDirectData.AddConfig(_ns, config);
		}

		public override void Init()
		{
			base.Init();
			PluginModelFacade.ObserveInitialLoadComplete<Setting>(ObserveInitialLoadCompleteSetting);
			PluginModelFacade.ObserveInitialLoadComplete<IAccountingUnit>(ObserveInitialLoadCompleteAccountingUnit);
		}

		private void ObserveInitialLoadCompleteAccountingUnit(object sender, EventArgs e)
		{
			DefaultAccountingUnit = PluginModelFacade.Default<IAccountingUnit>();
		}

		private void ObserveInitialLoadCompleteSetting(object sender, EventArgs e)
		{
			// Only the exact string "1" enables external mode; any other value selects the
			// standard statements.
			_isExternalDmsInUse = PluginSettingsManagement.GetValue("LanvaVan.Documents.ExternalDms") == "1";

			if (_isExternalDmsInUse)
			{
				_selectDocumentInfo = "select_document_info_external_dms";
				_selectDocumentInfoWhereIdGreaterThan = "select_document_info_external_dms_where_id_greater_than";
				_selectDocumentInfoById = "select_document_info_by_id_external_dms";
				_selectDocumentInfoByFolder = "select_document_info_by_folder_external_dms";
				_insertDocumentInfo = "create_document_external_dms";
			}
			else
			{
				// Eine spätere Ladung ohne "1" (etwa einer anderen Datenbank) stellt die
				// Standard-Anweisungen wieder her, passend zum Zeilenaufbau oben.
				_selectDocumentInfo = "select_document_info";
				_selectDocumentInfoWhereIdGreaterThan = "select_document_info_where_id_greater_than";
				_selectDocumentInfoById = "select_document_info_by_id";
				_selectDocumentInfoByFolder = "select_document_info_by_folder";
				_insertDocumentInfo = "create_document";
			}
		}

		public Task<int> Create(DocumentInfo document, byte[] data, Func<int, int, bool> progress)
		{
			return Task<int>.Factory.StartNew(() =>
			{
				// The id insert, the descriptive data and the content rows commit together; if any
				// step throws, Complete is skipped and disposing the scope rolls all of them back.
				using (var scope = new TransactionScope(TransactionScopeOption.Required, TimeSpan.Zero))
				{
					// Packages are materialized first so their count fixes progressMax; for
					// example two packages give progressMax 4, reported as 0, 1 and 2 here, then 3
					// and 4 by CreateContent.
					var packages = data.Packages(65535).ToList();
					var progressMax = 2 + packages.Count;
					if (progress != null)
					{
						Progress(progress, 0, progressMax);
					}
					CreateId(document);
					if (progress != null)
					{
						Progress(progress, 1, progressMax);
					}
					CreateData(document);
					if (progress != null)
					{
						Progress(progress, 2, progressMax);
					}
					// In external-DMS mode no content rows are written; the bytes are split only
					// for the progress count.
					if (!_isExternalDmsInUse)
					{
						CreateContent(document, packages, progress, 3, progressMax);
					}
					scope.Complete();
					return document.Id;
				}
			});
		}

		public Task Create(Folder folder)
		{
			return Task.Factory.StartNew(() =>
			{
				// The insert yields the folder id, then create_folder_data writes parent and name
				// under it; unlike document creation there is no transaction.
				CreateId(folder);
				CreateData(folder);
			});
		}

		public Task DeleteDocument(DocumentInfo document)
		{
			return Task.Factory.StartNew(() =>
			{
				 PluginDirectData.ExecuteNonQuery(_ns, "delete_document", new object[]
				{
					document.Id,
					PluginAuth.Current.Id
				});
			});
		}

		public Task<bool> DeleteFolder(Folder folder)
		{
			return Task<bool>.Factory.StartNew(() =>
			{
				this.PluginDirectData.ExecuteNonQuery(this._ns, "delete_folder", (new object[]
				{
					folder.Id,
					this.PluginAuth.Current.Id
				}));
				// True is returned whatever the statement affected.
				return true;
			});
		}

		public Task<bool> ExportLookup(INumberNameDescriptionObject[] toExport, string tagLookup)
		{
			// Reports success without touching the database.
			return Task<bool>.Factory.StartNew(() => true);
		}

		public Task<byte[]> GetDocument(DocumentInfo document, Func<int, int> progress)
		{
			// This check runs on the caller's thread, before any task is started.
			Condition.ArgumentIsNotNull(document, "document");
			return Task<byte[]>.Factory.StartNew(() =>
			{
				// Capacity comes from the stored size; the first column of each row is appended in
				// the order the query returns rows, and the progress argument is not used.
				var result = new List<byte>(document.Size);
				foreach (var arr in PluginDirectData
					.ExecuteRead(_ns, "select_document", document.Id)
					.Single()
					.Rows
					.OfType<DataRow>()
					.Select(r => (byte[]) r[0]))
				{
					result.AddRange(arr);
				}
				return result.ToArray();
			});
		}

		public Task<DocumentInfo> GetDocumentInfo(int id, int? idExternalDms)
		{
			// Checked on the caller's thread before the task starts.
			Condition.IsValidOperationIf(idExternalDms == null);
			return Task<DocumentInfo>.Factory.StartNew(() =>
			{
				// Blocks on GetFolders inside the task; a document whose folder is not in that
				// list yields null, exactly like an unknown id, and more than one row for the id
				// makes SingleOrDefault throw.
				var folders = GetFolders().Result.Select(f => f.Id).ToList();
				var doc = PluginDirectData
					.ExecuteRead(_ns, _selectDocumentInfoById, id)
					.Single()
					.Rows
					.OfType<DataRow>()
					.Select(DataRowToDocumentInfo)
					.SingleOrDefault();
				if (doc == null || !folders.Contains(doc.Folder))
				{
					return null;
				}
				return doc;
			});
		}

		public Task<List<DocumentInfo>> GetDocumentInfos()
		{
			return Task<List<DocumentInfo>>.Factory.StartNew(() =>
			{
				var folders = GetFolders().Result.Select(f => f.Id).ToList();
				return PluginDirectData
					.ExecuteRead(_ns, _selectDocumentInfo)
					.Single()
					.Rows
					.OfType<DataRow>()
					.Select(DataRowToDocumentInfo)
					.Where(d => folders.Contains(d.Folder))
					.ToList();
			});
		}

		/// <summary>
		/// Runs synchronously and, unlike GetDocumentInfos, applies no folder filter.
		/// </summary>
		public DocumentInfo[] GetDocumentInfosSimpleSynchron()
		{
			return PluginDirectData
				.ExecuteRead(_ns, _selectDocumentInfo)
				.Single()
				.Rows
				.OfType<DataRow>()
				.Select(DataRowToDocumentInfo).ToArray();
		}

		/// <summary>
		/// Synchronous, without folder filter; the id is the statement's only parameter.
		/// </summary>
		public DocumentInfo[] GetDocumentInfosSimpleSynchronWhereIdGreaterThan(int id)
		{
			return PluginDirectData
				.ExecuteRead(_ns, _selectDocumentInfoWhereIdGreaterThan, id)
				.Single()
				.Rows
				.OfType<DataRow>()
				.Select(DataRowToDocumentInfo).ToArray();
		}

		public Task<DocumentInfoResult> GetDocumentInfosReadyToTransferToLanvaVan()
		{
			// A completed task with an empty array and count 0; no query is run.
			return Task.FromResult(new DocumentInfoResult(new DocumentInfo[]{}, 0));
		}

		public Task<DocumentInfoResult> GetDocumentInfos(int folder)
		{
			return Task<DocumentInfoResult>.Factory.StartNew(() => _GetDocumentInfos(folder));
		}

		private DocumentInfoResult _GetDocumentInfos(int folder)
		{
			var result = PluginDirectData
				.ExecuteRead(_ns, _selectDocumentInfoByFolder, folder)
				.Single()
				.Rows
				.OfType<DataRow>()
				.Select(DataRowToDocumentInfo)
				.ToArray();
			// The count is just the array length, and this path applies no folder filter.
			return new DocumentInfoResult(result, result.Length);
		}

		public Task<List<Folder>> GetFolders()
		{
			return Task.Factory.StartNew(() =>
			{
				// Keyed by Id, so a duplicate folder id makes ToDictionary throw.
				var folders = PluginDirectData
					.ExecuteRead(_ns, "select_folder")
					.Single()
					.Rows
					.OfType<DataRow>()
					.Select(DataRowToFolder)
					.ToList()
					.ToDictionary(f => f.Id);
				// Iterates a snapshot, which allows removing folders from the dictionary inside
				// the loop.
				foreach (var kvp in folders.ToList())
				{
					var folder = kvp.Value;
					if (folder.Parent == null)
					{
						continue;
					}
					// Example: folders 1 (root), 2 (parent 1) and 3 (parent 9, absent) put 2 into
					// the Folders of 1 and drop 3; the result holds 1 and 2.
					if (folders.ContainsKey(folder.Parent.Value))
					{
						folder.Parent = folder.Parent.Value;
						folders[folder.Parent.Value].Folders.Add(folder);
					}
					else
					{
						folders.Remove(folder.Id);
					}
				}
				// A flat list of all kept folders; children appear both here and in their parent's
				// Folders.
				return folders.Values.ToList();
			});
		}

		public Task Update(params Folder[] folders)
		{
			Condition.ArgumentIsNotNull(folders, nameof(folders));
			return Task.Factory.StartNew(() =>
			{
				// The current state comes from GetFolders, which lacks dropped orphan folders, so
				// such a folder counts as unknown here.
				var orig = GetFolders().Result;
				foreach (var folder in folders)
				{
					var match = orig.SingleOrDefault(d => d.Id == folder.Id);
					// Only a changed name or parent is written, through create_folder_data with
					// the existing id.
					if (match != null && (match.Name != folder.Name || match.Parent != folder.Parent))
					{
						CreateData(folder);
					}
					if (match == null)
					{
						// An unknown folder is created anew, which replaces its Id with the one
						// from the insert.
						Create(folder);
					}
				}
			});
		}

		public Task Update(params DocumentInfo[] documents)
		{
			return Task.Factory.StartNew(() =>
			{
				// An empty array returns before anything is loaded.
				if (documents.None())
				{
					return;
				}
				var originals = GetDocumentInfos().Result;
				// Single throws when a document's id is not among the visible originals, so every
				// passed document must exist in a visible folder.
				var toUpdate = documents
					.Select(document => new
					{
						document,
						orig = originals.Single(d => d.Id == document.Id)
					})
					.Where(d => HasSavableChanges(d.orig, d.document))
					.Select(d => d.document)
					.ToArray();
				if (toUpdate.None())
				{
					return;
				}
				// All changed documents go in one create_document_data call.
				CreateData(toUpdate);
			});
		}

		public Task SetStatusTransferredAndBookedInExternalDms(int id, string journalNumber)
		{
			// Returned as a faulted task rather than thrown, so callers see NotSupportedException
			// only when awaiting it.
			return Task.FromException(new NotSupportedException("Im LanvaVan-Standard-Adapter ist nicht verfügbar."));
		}

		public Task SetStatusBookedInExternalDms(int id, string journalNumber)
		{
			return Task.FromException(new NotSupportedException("Im LanvaVan-Standard-Adapter ist nicht verfügbar."));
		}

		public Task SetStatusCancelledInExternalDms(int id)
		{
			return Task.FromException(new NotSupportedException("Im LanvaVan-Standard-Adapter ist nicht verfügbar."));
		}

		public Task<bool> ExistsHash(string hash)
		{
			// Loads every visible document info and compares hashes by ordinal string equality;
			// documents in folders outside the tree are not found.
			return Task<bool>.Factory.StartNew(() => GetDocumentInfos().Result.Any(d => d.Hash == hash));
		}

		private void CreateContent(DocumentInfo document, IReadOnlyList<IEnumerable<byte>> packages, Func<int, int, bool> progress, int offset, int progressMax)
		{
			// With offset 3 and n packages the last report is n + 2, which equals progressMax.
			for (var i = 0; i < packages.Count; i++)
			{
				// One content row per package, bound to the id CreateId assigned.
				PluginDirectData.ExecuteNonQuery(_ns, "create_document_content", document.Id, packages[i].ToArray());
				if (progress != null)
				{
					Progress(progress, offset + i, progressMax);
				}
			}
		}

		/// <summary>
		/// Builds one flat parameter list of eleven values per document in fixed order; two
		/// documents give 22 values for a single statement call.
		/// </summary>
		private void CreateData(params DocumentInfo[] documents)
		{
			var u = PluginAuth.Current;
			var data = new List<object>();
			
			foreach(var d in documents)
			{
				// Null texts become empty strings; values are trimmed and limited via LeftMax to
				// 100 for name and accounting text, 22 for the numbers and 600 for the hint.
				var name = d.Name != null ? d.Name.Trim().LeftMax(100) : string.Empty;
				var documentNumber = d.DocumentNumber.GetIfNotNull(n => n.Trim().LeftMax(22)) ?? string.Empty;
				var orderNumber = d.OrderNumber.GetIfNotNull(n => n.Trim().LeftMax(22)) ?? string.Empty;
				// Reads convert the stored int with the same default unit.
				var amountGross = DefaultAccountingUnit.Convert(d.AmountGross);
				var accountingText = d.AccountingText != null ? d.AccountingText.Trim().LeftMax(100) : string.Empty;
				var accountingHint = d.AccountingHint != null ? d.AccountingHint.Trim().LeftMax(600) : string.Empty;

				data.AddRange(new object[]
				{
					d.Id,
					d.Folder,
					name,
					d.AccountingDate,
					d.DocumentDate,
					documentNumber,
					orderNumber,
					amountGross,
					accountingText,
					accountingHint,
					u.Id
				});
			}
			
			PluginDirectData.ExecuteNonQuery(
				_ns,
				"create_document_data",
				data.ToArray()
				);
		}

		private void CreateData(Folder folder)
		{
			// The name is trimmed without a null check, so every folder needs a name.
			PluginDirectData.ExecuteNonQuery(
				_ns,
				"create_folder_data",
				folder.Id,
				folder.Parent,
				folder.Name.Trim().LeftMax(255),
				PluginAuth.Current.Id
				);
		}

		private void CreateId(DocumentInfo document)
		{
			var u = PluginAuth.Current;
			// The external id is bound only in external mode and when present; otherwise three
			// parameters go to the same statement name.
			if (_isExternalDmsInUse && document.IdExternalDms.HasValue)
			{
				// The value returned by ExecuteNonQuery is taken as the new document id.
				document.Id = PluginDirectData.ExecuteNonQuery(_ns,
					_insertDocumentInfo,
					document.Size,
					document.Hash,
					document.IdExternalDms.Value,
					u.Id);
			}
			else
			{
				document.Id = PluginDirectData.ExecuteNonQuery(_ns,
					_insertDocumentInfo,
					document.Size,
					document.Hash,
					u.Id);
			}
			// Creation user and time are set locally from the current user and the local clock,
			// not read back from the row.
			document.UserCreation = u.ToString();
			document.TimeCreation = DateTime.Now;
		}

		private void CreateId(Folder folder)
		{
			folder.Id = PluginDirectData.ExecuteNonQuery(_ns,
				"create_folder",
				PluginAuth.Current.Id);
			folder.TimeCreation = DateTime.Now;
		}

		private DocumentInfo DataRowToDocumentInfo(DataRow r)
		{
			if (_isExternalDmsInUse)
			{
				// The external layout carries IdExternalDms at column 3, shifting every later
				// column by one: 15 columns against 14 in the standard layout; Size is read as
				// unsigned and cast to int, and the user id is looked up and stored as its display
				// string.
				var di = new DocumentInfo
				{
					Id = (int) r[0],
					Size = (int) (uint) r[1],
					Hash = (string) r[2],
					IdExternalDms = r[3] == DBNull.Value ? (int?) null : (int?) r[3],
					Folder = (int) r[4],
					Name = (string) r[5],
					AccountingDate = r[6] == DBNull.Value ? (DateTime?) null : (DateTime?) r[6],
					DocumentDate = r[7] == DBNull.Value ? (DateTime?) null : (DateTime?) r[7],
					DocumentNumber = (string) r[8],
					OrderNumber = (string) r[9],
					AmountGross = DefaultAccountingUnit.Convert((int) r[10]),
					AccountingText = (string) r[11],
					AccountingHint = (string) r[12],
					UserCreation = PluginModelFacade.Lookup<User>((int) r[13]).ToString(),
					TimeCreation = (DateTime) r[14]
				};
				return di;
			}
			var d = new DocumentInfo
			{
				Id = (int) r[0],
				Size = (int) (uint) r[1],
				Hash = (string) r[2],
				Folder = (int) r[3],
				Name = (string) r[4],
				AccountingDate = r[5] == DBNull.Value ? (DateTime?) null : (DateTime?) r[5],
				DocumentDate = r[6] == DBNull.Value ? (DateTime?) null : (DateTime?) r[6],
				DocumentNumber = (string) r[7],
				OrderNumber = (string) r[8],
				AmountGross = DefaultAccountingUnit.Convert((int) r[9]),
				AccountingText = (string) r[10],
				AccountingHint = (string) r[11],
				UserCreation = PluginModelFacade.Lookup<User>((int) r[12]).ToString(),
				TimeCreation = (DateTime) r[13]
			};
			return d;
		}

		private Folder DataRowToFolder(DataRow r)
		{
			// 0id, 1parent, 2name, 3userCreation, 4timeCreation
			return new Folder
			{
				Id = (int) r[0],
				Parent = r.IsNull(1) ? (int?) null : (int) r[1],
				Name = (string) r[2],
				UserCreation = PluginModelFacade.Lookup<User>((int) r[3]).ToString(),
				TimeCreation = (DateTime) r[4],
			};
		}

		/// <summary>
		/// Compares the nine editable fields; Id, Size, Hash, IdExternalDms and creation data are
		/// ignored, and strings compare ordinally, so a change of letter case alone counts.
		/// </summary>
		private static bool HasSavableChanges(DocumentInfo orig, DocumentInfo document)
		{
			return orig.Name != document.Name
			       || orig.Folder != document.Folder
			       || orig.AccountingDate != document.AccountingDate
			       || orig.DocumentDate != document.DocumentDate
			       || orig.DocumentNumber != document.DocumentNumber
			       || orig.OrderNumber != document.OrderNumber
			       || orig.AmountGross != document.AmountGross
			       || orig.AccountingText != document.AccountingText
			       || orig.AccountingHint != document.AccountingHint;
		}

		private static void Progress(Func<int, int, bool> func, int progress, int progressMax)
		{
			// The bool returned by the callback is ignored.
			if (func != null)
			{
				func(progress, progressMax);
			}
		}
	}
}
