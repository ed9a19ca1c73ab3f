using System;
using System.Windows.Forms;


namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// [dede]Zeigt den Fortschritt einer Aktion in einem Dialogfenster an.
    /// Die Abarbeitung des Vorgangs wird vom Code durchgeführt, der das
    /// DialogProgress-Fenster erstellt hat.
    /// </summary>
    public class DialogProgress : Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// When false, the cancel button is hidden, and CancellationPending can then never become
        /// true.
        /// </summary>
        public DialogProgress(bool supportCancellation)
        {
            InitializeComponent();
            _buttonCancel.Visible = supportCancellation;
        }

        /// <summary>
        /// Leaves the cancel button visible, because the designer does not change its Visible
        /// setting.
        /// </summary>
        public DialogProgress()
        {
            InitializeComponent();
        }


        /// <summary>
        /// [dede]Gibt an, ob der Benutzer den Abbruch des Vorgangs angefordert hat.
        /// Der ausführende Code muss diesen Wert prüfen und den Vorgang selbst beenden.</summary>
        public bool CancellationPending { get; private set; }


        /// <summary>
        /// [dede]Tritt auf, wenn der Benutzer den laufenden Vorgang abbricht.
        /// </summary>
        public event EventHandler Cancel;


        /// <summary>
        /// [dede]Ruft den Höchstwert des Fortschrittsbalkens ab oder legt ihn fest.</summary>
        public int ProgressMax
        {
            get { return _progressBar.Maximum; }
            set { _progressBar.Maximum = value; }
        }

        /// <summary>
        /// [dede]Ruft die aktuelle Position innerhalb des angezeigten Bereichs
        /// des Fortschrittsbalkens ab oder legt sie fest.</summary>
        public int Progress
        {
            get { return _progressBar.Value; }
            set { _progressBar.Value = value; }
        }

        /// <summary>
        /// [dede]Ruft den über dem Fortschrittsbalken angezeigten Text ab oder legt ihn fest.</summary>
        public string ProgressText
        {
            get { return _labelProgress.Text; }
            set { _labelProgress.Text = value; }
        }

        /// <summary>
        /// [dede]Löst das Ereignis Cancel aus.</summary>		
        /// <param name="e">Ein <see cref="System.EventArgs"/> enthält die Ereignis-Daten</param>
        private void OnCancel(EventArgs e)
        {
            if (Cancel != null)
                Cancel(this, e);
        }

        private void _buttonCancel_Click(object sender, EventArgs e)
        {
            // Marks cancellation and disables the button before raising Cancel. Handlers therefore
            // already see CancellationPending as true, and a second click is impossible.
            ShowCancellationPending();
            OnCancel(EventArgs.Empty);
        }

        /// <summary>
        /// [dede]Setzt den aktuellen Fortschritt auf den angegebenen Wert,
        /// die maximale Fortschrittsposition und ändert den angezeigten
        /// Text.</summary>
        /// <param name="progress">Die aktuelle Position innerhalb des angezeigten Bereichs des 
        /// Fortschrittsbalkens</param>
        /// <param name="progressMax">Der Höchstwert des Fortschrittsbalkens</param>
        /// <param name="text">Der über dem Fortschrittsbalken anzuzeigende Text</param>
        public void SetProgress(int progress, int progressMax, string text)
        {
            //Reihenfolge beachten!
            if (progress > this.ProgressMax)
                ProgressMax = progressMax;

            // Raising the maximum first keeps this assignment within the bar's range. For example,
            // moving from 50/100 to 150/200 sets the maximum to 200 before the value 150.
            Progress = progress;
            // Setting the maximum after the value also handles a shrinking range. For example,
            // moving from 80/100 to 20/50 lowers the value to 20 before the maximum drops to 50.
            ProgressMax = progressMax;
            ProgressText = text;
        }

        private void ShowCancellationPending()
        {
            _buttonCancel.Text = Properties.Resources.TextCancellationPending;
            _buttonCancel.Enabled = false;
            // Never reset, so a dialog instance reports cancellation for the rest of its life.
            this.CancellationPending = true;
        }


        #region Vom Windows Form-Designer generierter Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Skript vom Windows-Formular-Designer erstellt

        private ProgressBar _progressBar;
        private Button _buttonCancel;
        private Label _labelProgress;

        /// <summary>
        /// UseMnemonic is off, so an ampersand in ProgressText is shown as typed. With ControlBox
        /// off, the window has no close button of its own.
        /// </summary>
        private void InitializeComponent()
        {
            _progressBar = new ProgressBar();
            _buttonCancel = new Button();
            _labelProgress = new Label();
            SuspendLayout();
            // 
            // _progressBar
            // 
            _progressBar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            _progressBar.Location = new System.Drawing.Point(8, 44);
            _progressBar.Margin = new Padding(0);
            _progressBar.Name = "_progressBar";
            _progressBar.Size = new System.Drawing.Size(378, 20);
            _progressBar.Style = ProgressBarStyle.Continuous;
            _progressBar.TabIndex = 0;
            // 
            // _buttonCancel
            // 
            _buttonCancel.AutoEllipsis = true;
            _buttonCancel.Location = new System.Drawing.Point(148, 81);
            _buttonCancel.Name = "_buttonCancel";
            _buttonCancel.Size = new System.Drawing.Size(104, 24);
            _buttonCancel.TabIndex = 1;
            _buttonCancel.Text = "Abbrechen";
            _buttonCancel.UseVisualStyleBackColor = true;
            _buttonCancel.Click += new System.EventHandler(_buttonCancel_Click);
            // 
            // _labelProgress
            // 
            _labelProgress.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            _labelProgress.AutoEllipsis = true;
            _labelProgress.Location = new System.Drawing.Point(8, 8);
            _labelProgress.Name = "_labelProgress";
            _labelProgress.Size = new System.Drawing.Size(378, 28);
            _labelProgress.TabIndex = 2;
            _labelProgress.Text = "Fortschritt";
            _labelProgress.UseMnemonic = false;
            // 
            // DialogProgress
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new System.Drawing.Size(394, 116);
            ControlBox = false;
            Controls.Add(_labelProgress);
            Controls.Add(_buttonCancel);
            Controls.Add(_progressBar);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "DialogProgress";
            Padding = new Padding(8);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Fortschritt";
            ResumeLayout(false);
        }

        #endregion

        #endregion

    }
}
