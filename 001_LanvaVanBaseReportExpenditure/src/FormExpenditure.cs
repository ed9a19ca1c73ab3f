/*
 * Implements the expenditure report form's behaviour. It forwards its setting properties to the
 * settings control, the period picker and the expenditure grid, and it gates the execute button on
 * rights and complete input. Excel exports and print previews are built from the grid's current
 * data. Choices come in through the Add overloads and AddDatePeriods, and the execute button
 * raises DemandAccountingCircles. Results come back through Set, the one place that turns the
 * print and export buttons on. Any change of settings or period clears the grid and reruns
 * UpdateStatus, which refreshes the button first and the Details text second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportsLib;
using LanvaVan.Base.ReportExpenditure.Properties;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportExpenditure
{
    public partial class FormExpenditure : FormStandard, ISettingBeginEnd, ISettingCancelation, INotifyPropertyChanged, ISettingTransactionData, ISettingCompressed, IControlDefaultAccountingUnit, ISettingsColumnsBase, ISettingsFormUserViewsBase, ISettingsFormUserViews
    {
        // ***************************
        // Public instance constructor
        // ***************************

        public FormExpenditure()
        {
            InitializeComponent();

            // At construction all three allow flags are still false, so this leaves execute
            // disabled and shows the missing-execution-authorization status.
            UpdateStatus();

            // Maps the grid's progress onto the upper part of the form's range as 20 + 0.8 ×
            // argument, truncated. For arguments from 0 to 100, 0 gives 20, 33 gives 46 (from
            // 46.4) and 100 gives 100.
            _controlExpenditure.ProgressChanged += (sender, e) => Progress = (int)(20d + e.Argument * 0.8);

            // Created after InitializeComponent because it is given the finished form. It serves
            // both KeyDown and SelectControl.
            _formKeyEvenHandler = new ReportFormKeyEventHandler(this);

            KeyDown += (sender, args) => _formKeyEvenHandler.HandleKeyDown(args);

            // The user-settings tool strip is bound to the form rather than to the grid like the
            // other tool strips.
            _toolStripManagementFormUserSettings.Form = this;

            // Replaces whatever column widths InitializeComponent read from the resources with an
            // empty dictionary, because the property writes through to the grid.
            ColumnsWidth = new Dictionary<string, int>();

            // The default unit is handed on here and, through the property, whenever it is set
            // later.
            _controlExpenditure.DefaultAccountingUnit = DefaultAccountingUnit;
            // Only Grouping changes are acted on, in ControlExpenditure_PropertyChanged.
            _controlExpenditure.PropertyChanged += ControlExpenditure_PropertyChanged;
        }

        // **********************
        // Public instance events
        // **********************

        public event EventHandler DemandAccountingCircles;

        // *******************************
        // Public instance properties (IS)
        // *******************************

        public IAccountingUnit AccountingUnit
        {
            get { return _controlSettings.AccountingUnit; }
            set { _controlSettings.AccountingUnit = value; }
        }

        public IAccountType AccountType
        {
            get { return _controlSettings.AccountType; }
        }

        /// <summary>
        /// Every write reruns UpdateStatus, so granting or revoking the right immediately
        /// re-enables or disables execute.
        /// </summary>
        public bool AllowExecute
        {
            get { return _allowExecute; }
            set
            {
                _allowExecute = value;
                UpdateStatus();
            }
        }

        /// <summary>
        /// The setter only refreshes status; the export button itself follows _allowExport only
        /// when Set or Clear runs. The same holds for AllowPrint.
        /// </summary>
        public bool AllowExport
        {
            get { return _allowExport; }
            set 
            { 
                _allowExport = value;
                UpdateStatus();
            }
        }

        public bool AllowPrint
        {
            get { return _allowPrint; }
            set 
            { 
                _allowPrint = value;
                UpdateStatus();
            }
        }

        public Assessment Assessment
        {
            get { return _controlSettings.Assessment; }
            set { _controlSettings.Assessment = value; }
        }

        public DateTime? Begin
        {
            get { return _controlPeriodPicker.Begin; }
            set { _controlPeriodPicker.Begin = value; }
        }

        /// <summary>
        /// True exactly when the last UpdateButton run passed all of its checks and _allowExecute
        /// was set.
        /// </summary>
        public bool CanDemandAccountingCircles
        {
            get { return _buttonExecute.Enabled; }
        }

        public Dictionary<string, int> ColumnsWidth
        {
            get { return _controlExpenditure.ColumnsWidth; }
            set { _controlExpenditure.ColumnsWidth = value; }
        }

        /// <summary>
        /// Kept only on the form and never passed to the grid.
        /// </summary>
        public Dictionary<string, int> ColumnsOrder { get; set; } = new Dictionary<string, int>();


        public Grouping Grouping
        {
            get { return _controlExpenditure.Grouping; }
        }

        public IAccountingUnit DefaultAccountingUnit { get { return _controlExpenditure.DefaultAccountingUnit; } set { _controlExpenditure.DefaultAccountingUnit = value; } }

        public DateTime? End
        {
            get { return _controlPeriodPicker.End; }
            set { _controlPeriodPicker.End = value; }
        }

        /// <summary>
        /// Die zu verwendenden Konten auf der linken Seite. (Aufwand)
        /// </summary>
        public List<IAccount> FilterLeft
        {
            get { return _controlSettings.FilterLeft; }
            set { _controlSettings.FilterLeft = value; }
        }

        /// <summary>
        /// Die zu verwendenden Konten auf der rechten Seite. (Ertrag)
        /// </summary>
        public List<IAccount> FilterRight
        {
            get { return _controlSettings.FilterRight; }
            set { _controlSettings.FilterRight = value; }
        }

        public IMandatoryClient MandatoryClient
        {
            get { return _controlSettings.MandatoryClient; }
            set { _controlSettings.MandatoryClient = value; }
        }

        /// <summary>
        /// Drives whether the assessment selector is shown, based on the settings control's
        /// available assessments.
        /// </summary>
        private bool MustChooseAssessment
        {
            get { return _controlSettings.GetAssessments().Available().AreMultiple(); }
        }

        public CompensationVisibility CompensationVisibility
        {
            get { return _controlExpenditure.CompensationVisibility; }
            // Writes go through the tool strip's Set, while reads come from the grid.
            set { _toolStripCompensationVisibility.Set(value); }
        }

        public bool ShowCancelation
        {
            get { return _controlExpenditure.ShowCancelation; }
            set { _controlExpenditure.ShowCancelation = value; }
        }

        public bool ShowCompressed
        {
            get { return _controlExpenditure.ShowCompressed; }
            set { _controlExpenditure.ShowCompressed = value; }
        }

        public bool StrikeoutCancelation
        {
            get { return _controlExpenditure.StrikeoutCancelation; }
            set { _controlExpenditure.StrikeoutCancelation = value; }
        }

        [DefaultValue(TransactionDataEnum.Original)]
        public TransactionDataEnum TransactionData
        {
            get { return _controlSettings.TransactionData; }
            set { _controlSettings.TransactionData = value; }
        }

        public ToolStripManagementFormUserSettings ToolStripManagementFormUserSettings
        {
            get { return _toolStripManagementFormUserSettings; }
        }

        public string[] VisibleColumns
        {
            get { return _controlExpenditure.VisibleColumns; }
            set { _controlExpenditure.VisibleColumns = value; }
        }

        // ***************************
        // Protected instance handlers
        // ***************************

        protected void OnDemandAccountingCircles()
        {
            DemandAccountingCircles?.Invoke(this, EventArgs.Empty);
        }

        protected override bool SelectControl(int index)
        {
            return _formKeyEvenHandler.SelectNextControl(index);
        }

        // *****************************
        // Public instance methods (Add)
        // *****************************

        [AddData(AddDataEnum.RenewSource)]
        public void Add(IEnumerable<IMandatoryClient> mandatoryClients)
        {
            // Throws through Condition when the sequence is null. Otherwise only Available()
            // entries are added.
            Condition.ArgumentIsNotNull(mandatoryClients, nameof(mandatoryClients));

            var source = mandatoryClients.Available().ToList();

            _controlSettings.AddRange(source);

            // The count is taken from the settings control, so clients added by earlier calls
            // count too.
            var available = _controlSettings.GetMandatoryClients().ToArray();

            var availableCount = available.Length;

            // For example, with two clients the selector is shown and the first is preselected;
            // with exactly one it stays hidden but that client is still selected.
            _controlSettings.ShowMandatoryClient = availableCount > 1;

            if (_controlSettings.MandatoryClient == null && availableCount > 0)
            {
                _controlSettings.MandatoryClient = available.FirstOrDefault();
            }
        }

        [AddData(AddDataEnum.RenewSource)]
        public void Add(IEnumerable<IAccountingUnit> accountingUnits)
        {
            Condition.ArgumentIsNotNull(accountingUnits, nameof(accountingUnits));

            // Whether the selector is shown is decided afterwards by UpdateAccountingUnitSettings.
            _controlSettings.AddRange(accountingUnits.Available());

            UpdateAccountingUnitSettings();
        }

        [AddData(AddDataEnum.RenewSource)]
        public void Add(IEnumerable<Assessment> assessments)
        {
            Condition.ArgumentIsNotNull(assessments, nameof(assessments));

            _controlSettings.AddRange(assessments.Available());
            
            _controlSettings.ShowAssessment = MustChooseAssessment;

            // An existing choice is kept; otherwise the first available assessment of the passed
            // sequence, not of the settings control's whole list, is chosen, and stays null if
            // there is none.
            if (_controlSettings.Assessment == null)
            {
                _controlSettings.Assessment = assessments.Available().FirstOrDefault();
            }
        }

        public void AddDatePeriods(params DatePeriod[] datePeriods)
        {
            _controlPeriodPicker.AddDatePeriods(datePeriods);
        }

        // *******************************
        // Public instance methods (Begin)
        // *******************************

        public override void BeginUpdate()
        {
            // The base form is put into update mode before the grid; EndUpdate ends them in the
            // same order.
            base.BeginUpdate();

            _controlExpenditure.BeginUpdate();
        }

        public override void EndUpdate()
        {
            base.EndUpdate();

            _controlExpenditure.EndUpdate();
        }

        // ***************************
        // Public instance methods (G)
        // ***************************

        public Expenditure GetData()
        {
            return _controlExpenditure.GetData();
        }

        public List<ExpenditureRow> GetDisplayed()
        {
            return _controlExpenditure.GetDisplayed();
        }

        // ***************************
        // Public instance methods (S)
        // ***************************

        public void Set(Expenditure data)
        {
            Condition.ArgumentIsNotNull(data, nameof(data));
            
            // Throws through Condition for null before the grid is touched.
            _controlExpenditure.Set(data);

            // Print and export are enabled only after data has been set, and only with their right.
            // Any change of settings or period goes through Clear and disables them again.
            _buttonPrint.Enabled = _allowPrint;
            _buttonExport.Enabled = _allowExport;
        }

        // *******************************
        // Private instance handlers (_bt)
        // *******************************

        private void _buttonExecute_Click(object sender, EventArgs e)
        {
            // The form loads nothing itself; it only signals that the user wants the report
            // evaluated.
            OnDemandAccountingCircles();
        }

        private void _buttonExport_Click(object sender, EventArgs e)
        {
            ExportToExcel();
        }

        private void _buttonPrint_Click(object sender, EventArgs e)
        {
            PrintPreview();
        }

        // ********************************
        // Private instance handlers (_con)
        // ********************************

        private void _controlPeriodPicker_Changed(object sender, EventArgs e)
        {
            // A new period invalidates the shown result: the grid is emptied, print and export are
            // switched off, and execute is re-checked.
            Clear();

            UpdateStatus();
        }

        // ********************************
        // Private instance handlers (_con)
        // ********************************

        private void _controlSettings_Changed(object sender, EventArgs e)
        {
            // Auswertung hat sich verändert also Buttons
            // und Anzeigen daran anpassen.

            Clear();

            UpdateStatus();
        }

        private void _controlSettings_PreferredHeightChanged(object sender, EventArgs e)
        {
            // The settings control can change its preferred height, and the top panel must follow
            // it.
            ResizeTopPanelToFitPreferredHeightOfSettings();
        }


        // ************************
        // Private instance methods
        // ************************

        private void Clear()
        {
            // Data
            _buttonPrint.Enabled = false;
            _buttonExport.Enabled = false;
            // Does not touch the execute button; callers follow it with UpdateStatus.
            _controlExpenditure.Clear();
        }

        private void ControlExpenditure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_controlExpenditure.Grouping):
                    // Details contains the grouping text from GetTextGrouping, so it must be
                    // rebuilt when the grid's grouping changes.
                    UpdateDetails();
                    break;
            }
        }

        /// <summary>
        /// Die dem Verwendungsnachweis zugrunde liegenden Daten werden im Excel-Format exportiert.
        /// </summary>
        private void ExportToExcel()
        {
            // MandatoryClient is concatenated through its string form; a null client adds nothing
            // after the space.
            GetExcelExporter().StartExport(Text, LanvaVan.Base.ReportExpenditure.Properties.Resources.AccessCaption + " " + MandatoryClient, false);
        }

        private void FormExpenditure_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Persists the application settings whenever the form closes, however it was closed.
            Settings.Default.Save();
        }

        private ExcelExporterExpenditure GetExcelExporter()
        {
            // A missing Begin or End becomes DateTime.MinValue here. Execute is only enabled when
            // both are set, but export can follow a later clearing of the period only if Set ran
            // again.
            var reportParameter = new ReportParameterExpenditure
            {
                ExplicitAccountingUnit = AccountingUnit,
                Assessment = Assessment,
                MandatoryClient = MandatoryClient,
                Begin = Begin.GetValueOrDefault(),
                End = End.GetValueOrDefault(),
                TransactionData = TransactionData,
                AccountType = AccountType,
                FilterLeft = FilterLeft,
                FilterRight = FilterRight,
                ParentForm = this
            };

            // Exports the grid's current data together with its column layout, visibility,
            // compensation setting and collapse state.
            var result = new ExcelExporterExpenditure(DefaultAccountingUnit , reportParameter, GetData());

            result.CompensationVisibility = _controlExpenditure.CompensationVisibility;
            result.OptionExcelAddInEnabled = false;
            result.OptionWithDetailsEnabled = false;
            result.Columns = _controlExpenditure.Columns;
            result.VisibleColumns = _controlExpenditure.VisibleColumns;

            // Dynamic columns are passed on keyed by the Name of each grid key.
            result.DynamicColumns = _controlExpenditure.DynamicColumns.ToDictionary(pks => pks.Key.Name, pvs => pvs.Value);
            
            // The extra Excel file filters are offered only when the left account filter holds a
            // single account.
            if (FilterLeft.IsSingle())
            {
                result.AddFileFilter(Resources.FileFilterExcel623aDefault);
                result.AddFileFilter(Resources.FileFilterExcel623aCustomAccess);
            }

            // SetupExport is handed to the exporter as its additional setup step, returning false
            // to abort.
            result.AdditionalSetup = SetupExport;

            result.SetCollapsed(_controlExpenditure.GetCollapsed());

            return result;
        }

        private string GetTextGrouping()
        {
            // The settings' grouping text is followed directly by the grid grouping's text, with
            // no separator added here.
            return _controlSettings.ToStringGrouping() + Grouping.ToTextGrouping();
        }

        /// <summary>
        /// Zeigt eine Druckvorschau an.
        /// </summary>
        private void PrintPreview()
        {
            GetExcelExporter().PrintPreview(LanvaVan.Base.ReportExpenditure.Properties.Resources.AccessCaption, false);
        }

        private void ResizeTopPanelToFitPreferredHeightOfSettings()
        {
            // For example, a preferred height of 120 against an actual height of 96 gives a delta
            // of 24, so the top panel grows from 120 to 144. A delta of 0 leaves it unchanged.
            var delta = _controlSettings.PreferredHeight - _controlSettings.Height;

            if (delta != 0)
            {
                _panelTop.Height += delta;
            }
        }

        /// <summary>
        /// Gibt es bei Druckvorschau und FilterLeft.IsSingle() einen ReportAuswahldialog
        /// </summary>
        /// <param name="exporter"></param>
        /// <returns>
        /// False bei "Abbrechen", "No Export" und 
        /// alle andere wenn ohne Druckvorschau,
        /// Exporter fertig für Excel-Export.
        /// </returns>
        private new bool SetupExport(ExcelExporterRoot exporter)
        {
            // Expects an ExcelExporterExpenditure; any other exporter type makes the cast throw.
            var ex = (ExcelExporterExpenditure)exporter;

            // wenn ohne Druckvorschau und es einen Ausgleichsdatums Diaglog 
            // oder 
            // mit Druckvorschau && FilterLeft.IsSingle() ReportAuswahldialog
            if (ex.SelectedExport == ReportExport.ExcelWithOptionDialog ||
                ex.IsPrintPreview && ex.ReportParameter.FilterLeft.IsSingle())
            {
                // The dialog is told whether it serves a print preview.
                var dialog = new FormInputEqualizationDate(ex.IsPrintPreview);

                if (ex.IsPrintPreview && ex.ReportParameter.FilterLeft.IsSingle())
                {
                    // The three report choices are offered only in the print-preview,
                    // single-account case; otherwise the dialog only asks for the equalization
                    // date.
                    dialog.AddRange
                    (
                        Resources.ReportExpenditureDefault,
                        Resources.ReportExpenditure623aDefault,
                        Resources.ReprotExpenditure623aCustomAccess
                    );
                }

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The date is stored on the shared report parameter; the selected report
                    // replaces SelectedExport only for a print preview.
                    ex.ReportParameter.EqualizationDate = dialog.EqualzationDate;

                    if (ex.IsPrintPreview)
                    {
                        ex.SelectedExport = dialog.SelectedReport;
                    }
                }
                else 
                {
                    return false; // Abbruch
                }
            }

            // Reached directly when no dialog is needed, so plain exports proceed without asking.
            return true;
        }

        private void UpdateAccountingUnitSettings()
        {
            var accountingUnits = _controlSettings.GetAccountingUnits();

            // The accounting-unit selector is shown only when the list holds a unit other than the
            // default.
            _controlSettings.ShowAccountingUnit = accountingUnits.AnyOtherThanDefault();
        }

        private void UpdateButton()
        {
            // The button is disabled first, so any early return below leaves it off. The checks
            // run in a fixed order, and only the first failing one sets the status.
            _buttonExecute.Enabled = false;

            if (_allowExecute)
            {
                // A missing assessment only blocks when the settings control offers any; with none
                // available the check passes.
                if (Assessment == null && _controlSettings.GetAssessments().Any())
                {
                    Status = ReportsLib.Properties.Resources.StatusMissingAssessment;
                    return;
                }

                if (MandatoryClient == null)
                {
                    Status = ReportsLib.Properties.Resources.StatusMissingMandatoryClient;
                    return;
                }

                if (_controlSettings.AccountType == null)
                {
                    Status = Resources.MissingGroup;
                    return;
                }

                if (_controlPeriodPicker.Begin == null)
                {
                    Status = ReportsLib.Properties.Resources.StatusMissingBegin;
                    return;
                }

                if (_controlPeriodPicker.End == null)
                {
                    Status = ReportsLib.Properties.Resources.StatusMissingEnd;
                    return;
                }

                // Both dates are non-null here, so this lifted comparison is real; equal dates
                // pass.
                if (Begin > End)
                {
                    Status = Resources.ErrorBeginAfterEnd;
                    return;
                }

                Status = ReportsLib.Properties.Resources.StatusReady;

                _buttonExecute.Enabled = true;
            }
            else
            {
                Status = ReportsLib.Properties.Resources.StatusMissingExecutionAuthorization;
            }
        }

        private void UpdateDetails()
        {
            // Details stays empty unless UpdateButton has just enabled execute, so UpdateStatus
            // must call UpdateButton first.
            var details = string.Empty;

            if (_buttonExecute.Enabled)
            {
                // The details combine the settings' selection, the short period text and the
                // grouping text.
                details = _controlSettings.ToStringSelection(_controlPeriodPicker.ToShortPeriodString(), GetTextGrouping());
            }

            Details = details;
        }

        /// <summary>
        /// Bearbeitet die Status-Eigenschaft.
        /// </summary>
        private void UpdateStatus()
        {
            // UpdateButton must run before UpdateDetails, because UpdateDetails reads the execute
            // button's Enabled state.
            UpdateButton();

            UpdateDetails();
        }
    }
}
