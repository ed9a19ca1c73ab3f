/*
 * Stores circles as drafts, one XML document per row in dynamic_data, and reads them back.
 * Deleting does not remove a row but records its id in dynamic_data_deletion, which the select
 * statement excludes. Init must register the SQL configuration under the type's full name before
 * any other call uses it. Writing and reading mirror each other: ids of 0 stand for missing
 * objects, and open items not yet persisted are written with their data and recreated on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Book.Lib
{
    /// <summary>
    /// Die Entwürfe: Buchungskreise, als XML in der Tabelle dynamic_data gespeichert. Geladene
    /// Entwürfe bleiben dynamisch; neue offene Posten in ihnen werden mit Hauptkonto und Daten
    /// gespeichert und beim Laden neu angelegt.
    /// </summary>
    public class PluginTransactionDataSinkDynamicData : Plugin, IPluginTransactionDataSinkDynamicData
    {
        /// <summary>
        /// The statements are addressed by Namespace and name; the insert's user and both values of
        /// delete use the id mapping.
        /// </summary>
        private const string _CONFIG = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""content"" type=""MediumText"" length=""16777215""/>
  <statement name=""select"">
    <sql>SELECT d.id, d.content FROM dynamic_data d LEFT JOIN dynamic_data_deletion x ON x.target = d.id WHERE x.id IS NULL ORDER BY d.id</sql>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO dynamic_data (content, user_creation, time_creation) VALUES (?content, ?user_creation, NOW())</sql>
    <datatype column=""content"" map=""content""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
  <statement name=""delete"">
    <sql>INSERT INTO dynamic_data_deletion (target, user_creation, time_creation) VALUES (?target, ?user_deletion, NOW())</sql>
    <datatype column=""target"" map=""id""/>
    <datatype column=""user_deletion"" map=""id""/>
  </statement>
</config>";

        private string Namespace => GetType().FullName;

        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginDirectData PluginDirectData { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public override void Init()
        {
            var config = new XmlDocument();
            config.LoadXml(_CONFIG);
            PluginDirectData.AddConfig(Namespace, config);
        }

        public void Delete(params AccountingCircle[] circles)
        {
            // Circles without a draft id are skipped, and the id is cleared after its deletion row
            // is written, so deleting the same circle again does nothing.
            foreach (var circle in circles.Where(c => c.DraftId.HasValue))
            {
                PluginDirectData.ExecuteNonQuery(Namespace, "delete", circle.DraftId.Value, PluginAuth.Current);
                circle.DraftId = null;
            }
        }

        /// <summary> Alle nicht gelöschten Entwürfe, jedes Mal neu gelesen. </summary>
        public IEnumerable<AccountingCircle> GetDrafts()
        {
            // The select returns one table; every call parses all rows again, so each call yields
            // new circle objects.
            var table = PluginDirectData.ExecuteRead(Namespace, "select").Single();
            return table.Rows.Cast<System.Data.DataRow>().Select(r => Read(XElement.Parse((string)r["content"]), Convert.ToInt32(r["id"]))).ToList();
        }

        public void Save(params AccountingCircle[] circles)
        {
            foreach (var circle in circles)
            {
                // The value ExecuteNonQuery returns for the insert becomes the draft id that
                // Delete later passes as target; a circle without a creator is saved for the
                // current user.
                circle.DraftId = PluginDirectData.ExecuteNonQuery(Namespace, "insert", Write(circle).ToString(), circle.UserCreation ?? PluginAuth.Current);
            }
        }

        private static XElement Write(AccountingCircle circle)
        {
            // Assessment, document type and user may be null and are then written as 0, which
            // Lookup turns back into null. Within each row the debit accounts are written before
            // the credit accounts.
            return new XElement("circle",
                new XAttribute("unit", circle.AccountingUnit.Id), new XAttribute("assessment", circle.Assessment?.Id ?? 0), new XAttribute("documentType", circle.DocumentType?.Id ?? 0),
                new XAttribute("reference", circle.Source.Reference), new XAttribute("user", circle.UserCreation?.Id ?? 0),
                new XAttribute("accountingDate", circle.AccountingDate), new XAttribute("documentDate", circle.DocumentDate),
                new XAttribute("documentNumber", circle.DocumentNumber), new XAttribute("text", circle.Text), new XAttribute("memo", circle.Memo),
                circle.Rows.Select(row => new XElement("row",
                    new XAttribute("amount", row.Amount), new XAttribute("unit", row.AccountingUnit.Id), new XAttribute("amountUnit", row.AmountAccountingUnit),
                    row.GetAccountingRowAccounts(AccountingSide.Debit).Concat(row.GetAccountingRowAccounts(AccountingSide.Credit)).Select(Write))));
        }

        private static XElement Write(AccountingRowAccount rowAccount)
        {
            var account = new XElement("account", new XAttribute("side", (int)rowAccount.Side));
            // Persisted accounts and anything that is not an open item are stored by id; only an
            // unpersisted open item is stored by its main account and data, from which
            // ReadOpenItem recreates it.
            if (rowAccount.Account.IsPersisted || !(rowAccount.Account is IOpenItemAccount openItem))
            {
                account.Add(new XAttribute("id", rowAccount.Account.Id));
            }
            else
            {
                account.Add(new XAttribute("main", openItem.MainAccount.Id), new XAttribute("number", openItem.Number), new XAttribute("name", openItem.Name),
                            new XAttribute("description", openItem.Description), new XAttribute("termStart", openItem.TermsStart));
            }
            return account;
        }

        private AccountingCircle Read(XElement element, int draftId)
        {
            var user = Lookup<User>(element.Attribute("user"));
            // The stored draft id is kept on the circle so that it can later be deleted; the
            // stored user owns both the circle and its header data.
            var circle = new AccountingCircle(Lookup<IAccountingUnit>(element.Attribute("unit")), Lookup<Assessment>(element.Attribute("assessment")),
                                              Lookup<IDocumentType>(element.Attribute("documentType")), user) { DraftId = draftId };
            circle.Source.Reference = (int)element.Attribute("reference");
            circle.Add(new AccountingCircleData((DateTime)element.Attribute("accountingDate"), (DateTime)element.Attribute("documentDate"), (string)element.Attribute("documentNumber"),
                                                (string)element.Attribute("text"), (string)element.Attribute("memo"), user));

            // Shared across all rows of this draft, so an unsaved open item written in several
            // places comes back as one object.
            var openItems = new Dictionary<string, IOpenItemAccount>();
            foreach (var rowElement in element.Elements("row"))
            {
                var row = new AccountingCircleRow(circle, (decimal)rowElement.Attribute("amount"), PluginModelFacade.Lookup<IAccountingUnit>((int)rowElement.Attribute("unit")),
                                                  (decimal)rowElement.Attribute("amountUnit"));
                circle.Add(row);
                foreach (var account in rowElement.Elements("account"))
                {
                    // The side is read back from 1 or -1; an account with an id attribute is
                    // looked up, otherwise it is an open item to recreate.
                    row.Add((AccountingSide)(int)account.Attribute("side"), account.Attribute("id") != null
                        ? PluginModelFacade.Lookup<IAccount>((int)account.Attribute("id"))
                        : ReadOpenItem(account, user, openItems));
                }
            }
            return circle;
        }

        /// <summary> Das Objekt zur Id des Attributs; 0 steht für keins. </summary>
        private T Lookup<T>(XAttribute id) where T : class, IIdObject
        {
            return (int)id == 0 ? null : PluginModelFacade.Lookup<T>((int)id);
        }

        private IOpenItemAccount ReadOpenItem(XElement account, User user, Dictionary<string, IOpenItemAccount> openItems)
        {
            // The key joins main account id and number, e.g. main 7 and number "A1" give "7/A1".
            var key = (string)account.Attribute("main") + "/" + (string)account.Attribute("number");
            if (!openItems.TryGetValue(key, out var openItem))
            {
                var main = PluginModelFacade.Lookup<IMainAccount>((int)account.Attribute("main"));
                // The recreated open item belongs to the draft's user and copies the category of
                // its looked-up main account.
                var created = new OpenItemAccount(main) { UserCreation = user };
                created.Add(new AccountData(created, (string)account.Attribute("number"), (string)account.Attribute("name"), (string)account.Attribute("description"),
                                            (DateTime)account.Attribute("termStart"), main.Category, SubtotalCondition.Debit, false, true, true));
                openItems.Add(key, openItem = created);
            }
            return openItem;
        }
    }
}
