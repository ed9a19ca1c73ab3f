using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Xml;
using LanvaVan.Book.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Die Buchungsdaten über den Modellen der gebuchten Kreise und den Entwürfen. Eine Abfrage
    /// gilt einem Mandanten und einer Bewertung; ihre Kontenfilter gelten zusammen.
    /// </summary>
    public class PluginTransactionDataFacade : Plugin, IPluginTransactionDataFacade
    {
        private const string _CONFIG = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <statement name=""max_journal"">
    <sql>SELECT COALESCE(MAX(journal), 0) FROM accounting_circle_row</sql>
  </statement>
</config>";

        public event EventHandler Booked;

        private string Namespace => GetType().FullName;

        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginDirectData PluginDirectData { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        [Requirement]
        public PluginTransactionDataSinkDynamicData PluginTransactionDataSinkDynamicData { get; set; }

        public override void Init()
        {
            var config = new XmlDocument();
            config.LoadXml(_CONFIG);
            PluginDirectData.AddConfig(Namespace, config);
        }

        /// <summary>
        /// Die gebuchten Kreise und die Entwürfe, die in Zeitraum und Filter fallen; mit VALID ohne Stornos.
        /// Kreise ohne Bewertung gehören zu jeder Bewertung, die anderen nur zu ihrer.
        /// </summary>
        public IEnumerable<AccountingCircle> GetAccountingCircles(QueryByDateFieldParameter query)
        {
            return Select(query, GetBookedCircles().Concat(PluginTransactionDataSinkDynamicData.GetDrafts()))
                .Where(c => query.Filters.All(f => c.GetAccountingRowAccounts().Any(r => f.Matches(r.Account))))
                .ToList();
        }

        /// <summary> Je Konto, das alle Filter erfüllt, die Summe seiner gebuchten Beträge (Soll positiv) und das Datum der letzten Buchung. </summary>
        public IEnumerable<SimpleBalance> GetSimpleBalances(QueryByDateParameter parameter)
        {
            var defaultUnit = PluginModelFacade.Default<IAccountingUnit>();
            return Select(parameter, GetBookedCircles())
                .SelectMany(c => c.GetAccountingRowAccounts())
                .Where(r => parameter.Matches(r.Account))
                .GroupBy(r => r.Account)
                .Select(g => new SimpleBalance(new[] { g.Key },
                                               g.Sum(r => (int)r.Side * (parameter.TransactionData == TransactionDataEnum.AccountingUnit ? ((AccountingCircleRow)r.AccountingRow).AmountAccountingUnit : r.Amount)),
                                               g.Max(r => ((AccountingCircleRow)r.AccountingRow).AccountingCircle.AccountingDate),
                                               defaultUnit))
                .ToList();
        }

        /// <summary>
        /// Speichert zuerst die neuen offenen Posten, dann Kreise, Datenstände, Zeilen mit
        /// fortlaufenden Journalnummern und Zeilenkonten; gebuchte Entwürfe werden gelöscht.
        /// Booked kommt nach dem Abschluss der Transaktion des Aufrufers.
        /// </summary>
        public void Book(List<AccountingCircle> circles)
        {
            Condition.ArgumentsAreNotEmpty(circles, nameof(circles));
            var openItems = circles.SelectMany(c => c.GetOpenItems()).Where(o => !o.IsPersisted).Distinct().ToArray();
            if (openItems.Any())
            {
                PluginModelFacade.Save(openItems);
            }

            var drafts = circles.Where(c => c.IsDraft()).ToArray();
            var journal = Convert.ToInt32(PluginDirectData.ExecuteScalar(Namespace, "max_journal")) + 1;
            PluginModelFacade.Save(circles.ToArray());
            foreach (var circle in circles)
            {
                circle.Data.ForEach(d => d.Circle = circle);
            }
            PluginModelFacade.Save(circles.SelectMany(c => c.Data).ToArray());

            var rows = circles.SelectMany(c => c.Rows).ToArray();
            foreach (var row in rows)
            {
                row.Journal = journal++;
            }
            PluginModelFacade.Save(rows);
            PluginModelFacade.Save(rows.SelectMany(r => r.GetAccountingRowAccounts()).ToArray());

            PluginTransactionDataSinkDynamicData.Delete(drafts);

            var transaction = Transaction.Current;
            if (transaction == null)
            {
                Booked?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                transaction.TransactionCompleted += (sender, e) =>
                {
                    if (e.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
                    {
                        Booked?.Invoke(this, EventArgs.Empty);
                    }
                };
            }
        }

        /// <summary> Die gebuchten Kreise, vollständig mit Datenständen, Zeilen und Zeilenkonten geladen. </summary>
        private IEnumerable<AccountingCircle> GetBookedCircles()
        {
            var circles = PluginModelFacade.Select<AccountingCircle>();
            PluginModelFacade.Select<AccountingCircleData>();
            PluginModelFacade.Select<AccountingCircleRow>();
            PluginModelFacade.Select<AccountingRowAccount>();
            return circles;
        }

        private static IEnumerable<AccountingCircle> Select(QueryByDateParameter query, IEnumerable<AccountingCircle> circles)
        {
            var period = query as QueryByDateFieldParameter;
            return circles.Where(c => c.MandatoryClient == query.MandatoryClient && (c.Assessment == null || c.Assessment == query.Assessment))
                          .Where(c => query.TransactionData != TransactionDataEnum.VALID || !c.IsCancelation)
                          .Where(c => period?.Begin == null || c.AccountingDate >= period.Begin)
                          .Where(c => period?.End == null || c.AccountingDate <= period.End);
        }
    }
}
