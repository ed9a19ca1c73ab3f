/*
 * Builds an expenditure report by loading accounting circles for report forms. The plugin sets up
 * each form and registers access rights; when a form demands data, its filter values are read on
 * the UI thread, circles are queried on a worker thread inside a transaction scope, and circles
 * that book the same open items are added. The result is handed back to the form on the UI thread.
 * Booked events from the transaction facade reload every form that can take new data. A dialog
 * asks for a report preset and, in print preview, an equalization date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportExpenditure
{
    /// <summary>
    /// Holds one report line as public fields with no logic of its own; Contras starts as an empty
    /// list, so a new instance can take contra entries without a null check.
    /// </summary>
    public sealed class ExpenditureRow
    {
        public string                      AccountingText;
        public string                      AccountName;
        public string                      AccountNumber;
        public string                      AccountTypeName;
        public string                      AccountTypeNumber;
        public IAccount                    Account;
        public string                      ContraAccountName;
        public string                      ContraAccountNumber;
        public string                      ContraAccountTypeName;
        public string                      ContraAccountTypeNumber;
        public DateTime                    AccountingDate;
        public decimal                     Credit;
        public decimal                     Debit;
        public DateTime                    DocumentDateOrigin;
        public DateTime?                   DocumentDateClearing;
        public string                      DocumentNumber;
        public bool                        IsCancelation;
        public bool                        IsInconclusive;
        public bool                        IsOpenItem;
        public bool                        IsOpenItemDetail;
        public bool                        IsOpenItemSubtotal;
        public bool                        IsOpenItemSum;
        public bool                        IsGroup;
        public bool                        IsGroupDetail;
        public bool                        IsGroupSubtotal;
        public bool                        IsGroupSum;
        public bool                        IsRealData;
        public string                      Journal;
        public string                      Memo;
        public string                      Name;
        public string                      Number;
        public string                      Text;
        public DateTime                    TimeCreation;
        public User                        UserCreation;
        public List<AccountOption>         Contras = new List<AccountOption>();
    }

    //--------------------------------------------------------------------------------------------
    // Formular zur Eingabe weiterer Angaben bei Bedarf
    //--------------------------------------------------------------------------------------------

    public partial class FormInputEqualizationDate : FormDialog
    {
        /// <summary>
        /// Fixed at construction; decides whether a report must be chosen and whether the report
        /// row and its Changed handler are used at all.
        /// </summary>
        private readonly bool _isPrintPreview;

        /// <summary>
        /// Chaining to the parameterless constructor first makes InitializeComponent create
        /// _controlReport before its Changed handler is attached; SetupDialog runs last so the
        /// report row's visibility matches the mode.
        /// </summary>
        public FormInputEqualizationDate(bool isPrintPreview) : this()
        {
            _isPrintPreview = isPrintPreview;

            if (_isPrintPreview)
            {
                _controlReport.Changed += ControlReport_Changed;
            }

            SetupDialog();
        }

        /// <summary>
        /// Used alone, this leaves _isPrintPreview false and skips SetupDialog, so the report row
        /// keeps its designer visibility and no Changed handler is attached.
        /// </summary>
        public FormInputEqualizationDate()
        {
            InitializeComponent();

            _controlDateEqualization.Date = DatePeriod.GetPreviousQuarter(DateTime.Today).End;
        }

        /// <summary>
        /// Read from the picker on each access; null when no date is assigned, and UpdateCanAccept
        /// does not check it.
        /// </summary>
        public DateTime? EqualzationDate => _controlDateEqualization.Date;
        public int SelectedReport => _controlReport.SelectedReport;

        /// <summary>
        /// Both guards run before the control is touched, so a rejected argument leaves the report
        /// list unchanged.
        /// </summary>
        public void AddRange(params string[] reportPresets)
        {
            Condition.ArgumentIsNotNull(reportPresets, nameof(reportPresets));
            Condition.ArgumentsAreNotEmpty(reportPresets, nameof(reportPresets));

            _controlReport.AddRange(reportPresets);
        }

        /// <summary>
        /// A SelectedReport of -1 means nothing is chosen; only print preview requires a choice,
        /// and the ready text names print or export according to the mode.
        /// </summary>
        protected override void UpdateCanAccept()
        {
            if (_isPrintPreview && _controlReport.SelectedReport == -1)
            {
                CanNotAccept(Properties.Resources.StatusTextMissingReport);
            }
            else
            {
                CanAccept(string.Format(Properties.Resources.StatusTextReadyToGo, _isPrintPreview ? Properties.Resources.TextPrint : Properties.Resources.TextExport));
            }
        }

        /// <summary>
        /// Attached only in print preview; visibility is updated before acceptance is re-evaluated.
        /// </summary>
        private void ControlReport_Changed(object sender, EventArgs e)
        {
            SetVisibilityControlEqualizationDate();
            UpdateCanAccept();
        }

        private void SetVisibilityControlEqualizationDate()
        {
            if (_isPrintPreview)
            {
                // The date row is visible only while report index 3 is selected; any other index,
                // including -1, hides it.
                _tableLayoutPanel.SetRowVisible(_controlDateEqualization, _controlReport.SelectedReport == 3);
            }
        }

        private void SetupDialog()
        {
            // Outside print preview the report row is hidden, so SelectedReport is not required
            // there.
            _tableLayoutPanel.SetRowVisible(_controlReport, _isPrintPreview);
        }
    }
    //--------------------------------------------------------------------------------------------
    // Plugin
    //--------------------------------------------------------------------------------------------

    public sealed class PluginReportExpenditure : PluginFunctionForm<FormExpenditure>
    {
        public PluginReportExpenditure()
        {
            Caption = Properties.Resources.Caption;
            AccessPath = "report/groupedaccount";
            AccessCaption = Properties.Resources.AccessCaption;
            AccessDescription = Properties.Resources.Description;
            AccessPathBase = "report";
            AccessCaptionBase = Properties.Resources.CaptionBase;
            AccessDescriptionBase = Properties.Resources.DescriptionBase;
            MenuCaptionBase = Properties.Resources.CaptionBase;
            MenuPathBase = "/c_reports";
            MenuPath = "/c_reports/lanvavan-groupedaccount";
            MultipleForms = true;
            HelpTopic = "275.html";
        }

        /// <summary>
        /// Start and Prepare dereference these properties without a null check, so both must be set
        /// before either runs.
        /// </summary>
        [global::MelnoFen.Kernel.Attributes.Requirement]
        public IPluginDatePeriods PluginDatePeriods { get; set; }

        [global::MelnoFen.Kernel.Attributes.Requirement]
        public IPluginTransactionDataFacade PluginTransactionDataFacade { get; set; }

        public override void Start()
        {
            // Every booking then triggers a reload attempt on each open form through
            // UpdateIfPossible.
            PluginTransactionDataFacade.Booked+=PluginTransactionDataFacade_Booked;
            
        }

        protected override void DefineAccess()
        {
            // Each entry pairs a right path with a callback that copies the granted flag into the
            // matching Allow property of a form.
            DefineAccess("report/groupedaccount/1execute", Properties.Resources.CaptionExecute, Properties.Resources.DescriptionExecute, (form, access) => { form.AllowExecute = access; });
            DefineAccess("report/groupedaccount/2export", Properties.Resources.CaptionExport, Properties.Resources.DescriptionExport, (form, access) => { form.AllowExport = access; });
            DefineAccess("report/groupedaccount/3print", Properties.Resources.CaptionPrint, Properties.Resources.DescriptionPrint, (form, access) => { form.AllowPrint = access; });
        }

        /// <summary>
        /// The compensation visibility setting is stored as an int and cast back to the enum here,
        /// mirroring the cast in Form_Closing.
        /// </summary>
        protected override void Prepare(FormExpenditure form)
        {
            form.AddDatePeriods(PluginDatePeriods.GetDatePeriods().ToArray());
            form.DefaultAccountingUnit = PluginModelFacade.Default<IAccountingUnit>();

            form.DemandAccountingCircles += form_DemandAccountingCircles;
            form.Closing += Form_Closing;
            form.CompensationVisibility = (CompensationVisibility) Properties.Settings.Default.CompensationVisibility;
        }

        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saved on each close, so with several forms open the one closed last decides the
            // stored value.
            Properties.Settings.Default.CompensationVisibility = (int) ((FormExpenditure) sender).CompensationVisibility;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Removes exactly the two handlers that Prepare added.
        /// </summary>
        protected override void UnPrepare(FormExpenditure form)
        {
            form.Closing -= Form_Closing;
            form.DemandAccountingCircles -= form_DemandAccountingCircles;
        }

        private void AddAccountingCirclesToData(IMandatoryClient mandatoryClient,
                                                TransactionDataEnum transactionData,
                                                Assessment assessment,
                                                DateTime begin,
                                                DateTime end,
                                                IAccountType accountType,
                                                List<IAccount> filterLeft,
                                                List<IAccount> filterRight,
                                                Expenditure data)
        {
            // This main query is limited to the report period from begin to end.
            var query = new QueryByDateFieldParameter(mandatoryClient, assessment, transactionData,begin,end);
            // Without a left filter, all accounts of the grouping type are selected.
            if (filterLeft.None())
            {
                query.Add(new AccountFilter(accountType, true));
            }
            else if (filterLeft.Select(a => a.Type).Distinct().Single() == accountType)
            {
                // If every left account has the grouping type, the accounts alone are the filter;
                // accounts of more than one distinct type make Single throw here.
                query.Add(new AccountFilter(filterLeft));
            }
            else
            {
                // Reached only when all left accounts share one type that differs from the
                // grouping type, so both the type filter and the account filter are added.
                query.Add(new AccountFilter(accountType, true));
                query.Add(new AccountFilter(filterLeft));
            }

            // An empty right filter adds no restriction.
            if (filterRight.Any())
            {
                query.Add(new AccountFilter(filterRight));
            }
            
            // ToList runs the query once, so the same circles feed the data and the open item
            // lookup.
            var circles = PluginTransactionDataFacade.GetAccountingCircles(query).ToList();
            
            data.AddRange(circles);
            
            // Circles that book the same open items are kept apart from the main circles through
            // AddRangeOpenItemCircles.
            var otherBookingCirclesForOpenItems = GetAllOtherCirclesBookingOpenItemsInGivenCircles(mandatoryClient, transactionData, assessment, circles);
            data.AddRangeOpenItemCircles(otherBookingCirclesForOpenItems); 
        }
        
        /// <summary>
        /// Gibt, die Kreise zurück, welche die gleichen Hauptbücher und OP-Nummern wie in den angegebenen Kreisen hat.
        /// </summary>
        private IEnumerable<AccountingCircle> GetAllOtherCirclesBookingOpenItemsInGivenCircles(IMandatoryClient mandatoryClient, TransactionDataEnum transactionData, Assessment assessment, IEnumerable<AccountingCircle> accountingCircles)
        {
            // Distinct open items booked in the given circles; an empty input gives no groups and
            // no extra queries.
            var openItems = GetBookedOpenItems(accountingCircles);
            
            var circles = new List<AccountingCircle>();
            
            // One query per open item type, with all open items of that type in a single account
            // filter.
            foreach (var openItemAccounts in openItems.GroupBy(o => o.Type))
            {
                // Built without the begin and end of the main query, only with client, assessment
                // and transaction data.
                var query = new QueryByDateFieldParameter(mandatoryClient) {Assessment = assessment, TransactionData = transactionData};
                query.Add(new AccountFilter(openItemAccounts));
                
                var result = PluginTransactionDataFacade.GetAccountingCircles(query);
                
                circles.AddRange(result);
            }
            
            // Distinct drops circles that are found through several open items or several types.
            // A new open item of a draft is known only to that draft, so the draft itself is added.
            return circles.Concat(accountingCircles.Where(c => c.GetOpenItems().Any(o => !o.IsPersisted))).Distinct();
        }
        
        /// <summary>
        /// AsParallel gives no order guarantee; Distinct removes open items found in several
        /// circles.
        /// </summary>
        private static IEnumerable<IOpenItemAccount> GetBookedOpenItems(IEnumerable<AccountingCircle> accountingCircles)
        {
            return accountingCircles.AsParallel().SelectMany(c => c.GetOpenItems()).Distinct();
        }
        
        /// <summary>
        /// UpdateIfPossible handles the case where this event is raised off the UI thread.
        /// </summary>
        private void PluginTransactionDataFacade_Booked(object sender, EventArgs e)
        {
            foreach (var form in GetForms())
            {
                UpdateIfPossible(form);
            }
        }


        /// <summary>
        /// Complete is reached only if loading succeeds; on an exception the scope is disposed
        /// without it, and the exception travels to EndInvoke.
        /// </summary>
        private void PrepareData(IMandatoryClient mandatoryClient,
                                 TransactionDataEnum transactionData,
                                 Assessment assessment,
                                 DateTime begin,
                                 DateTime end,
                                 IAccountType accountType,
                                 List<IAccount> filterLeft,
                                 List<IAccount> filterRight,
                                 Expenditure data)
        {
            using (var ts = new System.Transactions.TransactionScope())
            {
                AddAccountingCirclesToData(mandatoryClient, transactionData, assessment, begin, end, accountType, filterLeft, filterRight, data);
                
                ts.Complete();
            }
        }

        

        /// <summary>
        /// Invoke runs this method again on the UI thread and blocks the raising thread until it
        /// returns, so the gate check and load start always happen on the UI thread.
        /// </summary>
        private void UpdateIfPossible(FormExpenditure form)
        {
            if (form.InvokeRequired)
            {
                form.Invoke((MethodInvoker) (() => UpdateIfPossible(form)));
                return;
            }

            if (form.CanDemandAccountingCircles)
            {
                form_DemandAccountingCircles(form, EventArgs.Empty);
            }
        }

        /// <summary>
        /// BeginUpdate here is matched by EndUpdate only on the success path inside the UI
        /// callback, which also restores the saved status.
        /// </summary>
        private void form_DemandAccountingCircles(object sender, EventArgs e)
        {
            var form = (FormExpenditure) sender;
            form.BeginUpdate();

            var currentStatus = form.Status;
            form.Status = LanvaVan.Base.ReportsLib.Properties.Resources.StatusLoadingAccountingData;

            // All form values are read here on the UI thread, so the worker only uses these locals
            // and data.
            var mandatoryClient = form.MandatoryClient;
            var accountingUnit = form.AccountingUnit;
            var assessment = form.Assessment;
            var filterLeft = form.FilterLeft;
            var filterRight = form.FilterRight;
            var groupBy = form.AccountType;
            // A missing Begin becomes DateTime.MinValue; End is stretched to the last second of
            // its day, so an End at 14:30 on day D becomes D 23:59:59, and a missing End gives
            // 23:59:59 on the MinValue day.
            var begin = form.Begin.GetValueOrDefault().Date;
            var end = form.End.GetValueOrDefault().Date.AddDays(1).AddSeconds(-1);
            var transactionData = form.TransactionData;

            var data = new Expenditure(groupBy, accountingUnit, begin,end, filterLeft, filterRight)
                       {
                           Grouping = form.Grouping
                       };

            MethodInvoker caller = () => PrepareData(mandatoryClient, transactionData, assessment, begin, end, groupBy, filterLeft, filterRight, data);
            // The delegate runs on a worker thread; the callback receives it as state but uses the
            // captured caller.
            caller.BeginInvoke(ar =>
                               {
                                   // EndInvoke rethrows any exception from PrepareData; it sits
                                   // before the try blocks, so such an exception is not caught
                                   // there and the form is not updated.
                                   caller.EndInvoke(ar);

                                   try
                                   {
                                       // The outer catch traces failures of Invoke itself, for
                                       // example when the form's handle no longer exists.
                                       form.Invoke((MethodInvoker) delegate
                                                                   {
                                                                       try
                                                                       {
                                                                           form.Progress = 20;
                                                                           form.Status = LanvaVan.Base.ReportsLib.Properties.Resources.StatusCreatingReport;

                                                                           // Set runs on the UI thread, after loading has
                                                                           // finished.
                                                                           form.Set(data);

                                                                           form.Status = currentStatus;
                                                                           form.EndUpdate();
                                                                       }
                                                                       catch (Exception ex)
                                                                       {
                                                                           // An exception from Set is only traced, so the
                                                                           // status restore and EndUpdate after it do not run.
                                                                           System.Diagnostics.Trace.WriteLine(ex);
                                                                       }
                                                                   });
                                   }
                                   catch (Exception ex)
                                   {
                                       System.Diagnostics.Trace.WriteLine(ex);
                                   }
                               }, caller);
        }
    }
}
