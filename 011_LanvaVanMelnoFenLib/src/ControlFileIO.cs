/*
 * Hosts a file picker with a settings area and an import/export plus cancel button row, and turns
 * user actions into events. The text box holds the path. The "..." button shows the open dialog in
 * import mode or the save dialog in export mode. The import/export button raises Execute with a
 * FileInfo for the current path. Editing the path copies it into both dialogs and raises
 * FileNameChanged. The Locked, Ready and CanCancel setters can be called from worker threads,
 * because they marshal onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
  public class ControlFileIO : UserControl
  {
    readonly OpenFileDialog _openFileDialog = new OpenFileDialog();
    readonly SaveFileDialog _saveFileDialog = new SaveFileDialog();
    /// <summary>
    /// Set only when a dialog closes with OK, so it stays null until then.
    /// </summary>
    IEnumerable<string> _filesNames;

    IContainer components;
    protected GroupBox _groupBoxSettings;
    protected Panel _panelAdditionalButtons;
    protected TextBox _textBoxFileName;
    protected Panel _panelSettings;
    protected Panel _panelFile;
    protected TableLayoutPanel _tableLayoutPanelFile;
    protected Panel _panelButtons;
    protected FlowLayoutPanel _flowLayoutPanelButtonsDefault;
    protected Button _buttonFileDialog;
    protected Label _labelFile;
    protected Button _buttonCancel;
    protected MultiTextButton _multiTextButtonIO;

    public ControlFileIO()
    {
      InitializeComponent();
    }

    public event EventHandler Cancel;
    public event EventHandler<TypedEventArgs<FileInfo>> Execute;
    public event EventHandler FileNameChanged;
    public event EventHandler SettingChanged;

    [DefaultValue( true )]
    public bool AllowCancel
    {
      get { return _buttonCancel.Visible; }
      set
      {
        // The width change below is relative, so applying the same value twice would shrink or
        // grow the button row a second time.
        if ( value == AllowCancel ) return;
        _buttonCancel.Visible = value;
        // Example: a width of 96 plus a right margin of 8 gives 104, so hiding the button shrinks
        // the row from 211 to 107.
        var width = _buttonCancel.Width + _buttonCancel.Margin.Right;
        _flowLayoutPanelButtonsDefault.Width += value ? width : -width;
      }
    }

    [DefaultValue( false )]
    public bool AllowMultiSelect
    {
      // Reports false in export mode even when the flag is set, because the save dialog is
      // single-file.
      get => IsImport && _openFileDialog.Multiselect;
      set => _openFileDialog.Multiselect = value;
    }

    [DefaultValue( true )]
    public bool CanCancel
    {
      get => _buttonCancel.Enabled;
      set
      {
        // Re-enters this setter on the UI thread and returns, so the control is only touched
        // there.
        if ( InvokeRequired ) { Invoke( (MethodInvoker) ( () => { CanCancel = value; } ) ); return; }

        _buttonCancel.Enabled = value;
      }
    }

    FileDialog Dialog => IsImport ? (FileDialog) _openFileDialog : _saveFileDialog;

    [DefaultValue( DockStyle.Fill )]
    public DockStyle DockFileSelection
    {
      get => _tableLayoutPanelFile.Dock;
      set => _tableLayoutPanelFile.Dock = value;
    }

    [DefaultValue( null )]
    public string FileFilter
    {
      get => _openFileDialog.Filter;
      set
      {
        _openFileDialog.Filter = value;
        _saveFileDialog.Filter = value;
      }
    }

    [DefaultValue( null )]
    public string FileName
    {
      get => _textBoxFileName.Text;
      set => _textBoxFileName.Text = value;
    }

    /// <summary>
    /// Typing in the box never updates the multi-select list, which is null if no dialog was ever
    /// confirmed.
    /// </summary>
    public IEnumerable<string> FileNames => !IsImport || !_openFileDialog.Multiselect ? new[] { _textBoxFileName.Text } : _filesNames;

    public string InitialDirectory
    {
      // Reads and writes only the dialog for the current mode, so switching IsImport afterwards
      // exposes the other dialog's value.
      get => Dialog.InitialDirectory;
      set => Dialog.InitialDirectory = value;
    }

    [DefaultValue( true )]
    public bool IsImport
    {
      get => _multiTextButtonIO.TextIndex == 0;
      // Text index 0 means import and 1 means export.
      set => _multiTextButtonIO.TextIndex = !value ? 1 : 0;
    }

    public bool Locked
    {
      // Locking disables the file and settings panels but leaves the buttons usable.
      get => !_panelFile.Enabled;
      set
      {
        if ( InvokeRequired ) { Invoke( (MethodInvoker) ( () => { Locked = value; } ) ); return; }

        _panelFile.Enabled     = !value;
        _panelSettings.Enabled = !value;
      }
    }

    [DefaultValue( false )]
    public bool Ready
    {
      get => _multiTextButtonIO.Enabled;
      set
      {
        if ( InvokeRequired ) { Invoke( (MethodInvoker) ( () => { Ready = value; } ) ); return; }

        _multiTextButtonIO.Enabled = value;
      }
    }

    [Category( "Design" )]
    [DefaultValue( 104 )]
    public float WidthFristColumn
    {
      get => _tableLayoutPanelFile.ColumnStyles[0].Width;
      set => _tableLayoutPanelFile.ColumnStyles[0].Width = value;
    }

    protected void OnSettingChanged()
    {
      SettingChanged?.Invoke( this, EventArgs.Empty );
    }

    void _buttonCancel_Click( object sender, EventArgs e )
    {
      OnCancel();
    }

    void _buttonFileDialog_Click( object sender, EventArgs e )
    {
      OpenDialog();
    }

    void _multiTextButtonIO_Click( object sender, EventArgs e )
    {
      OnExecute();
    }

    void _textBoxFileName_TextChanged( object sender, EventArgs e )
    {
      _openFileDialog.FileName = _textBoxFileName.Text;
      _saveFileDialog.FileName = _textBoxFileName.Text;

      OnFileNameChanged();
    }

    void OnCancel()
    {
      Cancel?.Invoke( this, EventArgs.Empty );
    }

    void OnExecute()
    {
      Execute?.Invoke( this, new TypedEventArgs<FileInfo>( new FileInfo( FileName ) ) );
    }

    void OnFileNameChanged()
    {
      // SettingChanged serves as a fallback only while nobody subscribes to FileNameChanged.
      if ( FileNameChanged is null ) OnSettingChanged();

      FileNameChanged?.Invoke( this, EventArgs.Empty );
    }

    void OpenDialog()
    {
      // Clearing first means a cancelled dialog leaves the path empty, and the clearing itself
      // raises FileNameChanged.
      _textBoxFileName.Text = string.Empty;
      if ( Dialog.ShowDialog() != DialogResult.OK ) return;

      // The names are stored before Text is set, so TextChanged handlers already see the new list.
      _filesNames           = Dialog.FileNames;
      _textBoxFileName.Text = Dialog.FileName;
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing ) components?.Dispose();

      base.Dispose( disposing );
    }

    void InitializeComponent()
    {
      _panelFile                     = new Panel();
      _tableLayoutPanelFile          = new TableLayoutPanel();
      _textBoxFileName               = new TextBox();
      _buttonFileDialog              = new Button();
      _labelFile                     = new Label();
      _panelSettings                 = new Panel();
      _groupBoxSettings              = new GroupBox();
      _panelButtons                  = new Panel();
      _panelAdditionalButtons        = new Panel();
      _flowLayoutPanelButtonsDefault = new FlowLayoutPanel();
      _multiTextButtonIO             = new MultiTextButton();
      _buttonCancel                  = new Button();
      _panelFile.SuspendLayout();
      _tableLayoutPanelFile.SuspendLayout();
      _panelSettings.SuspendLayout();
      _panelButtons.SuspendLayout();
      _flowLayoutPanelButtonsDefault.SuspendLayout();
      SuspendLayout();

      // _panelFile
      _panelFile.Controls.Add( _tableLayoutPanelFile );
      _panelFile.Dock     = DockStyle.Top;
      _panelFile.Location = new Point( 0, 0 );
      _panelFile.Name     = "_panelFile";
      _panelFile.Padding  = new Padding( 8 );
      _panelFile.Size     = new Size( 603, 44 );
      _panelFile.TabIndex = 0;

      // _tableLayoutPanelFile
      _tableLayoutPanelFile.ColumnCount = 3;
      _tableLayoutPanelFile.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 104F ) );
      _tableLayoutPanelFile.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
      _tableLayoutPanelFile.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 24F ) );
      _tableLayoutPanelFile.Controls.Add( _textBoxFileName, 1, 0 );
      _tableLayoutPanelFile.Controls.Add( _buttonFileDialog, 2, 0 );
      _tableLayoutPanelFile.Controls.Add( _labelFile, 0, 0 );
      _tableLayoutPanelFile.Dock     = DockStyle.Fill;
      _tableLayoutPanelFile.Location = new Point( 8, 8 );
      _tableLayoutPanelFile.Name     = "_tableLayoutPanelFile";
      _tableLayoutPanelFile.RowCount = 1;
      _tableLayoutPanelFile.RowStyles.Add( new RowStyle( SizeType.Absolute, 28F ) );
      _tableLayoutPanelFile.Size     = new Size( 587, 28 );
      _tableLayoutPanelFile.TabIndex = 0;

      // _textBoxFileName
      _textBoxFileName.Dock        =  DockStyle.Top;
      _textBoxFileName.Location    =  new Point( 104, 0 );
      _textBoxFileName.Margin      =  new Padding( 0, 0, 8, 0 );
      _textBoxFileName.Name        =  "_textBoxFileName";
      _textBoxFileName.Size        =  new Size( 451, 20 );
      _textBoxFileName.TabIndex    =  0;
      _textBoxFileName.TextChanged += _textBoxFileName_TextChanged;

      // _buttonFileDialog
      _buttonFileDialog.Dock      =  DockStyle.Top;
      _buttonFileDialog.FlatStyle =  FlatStyle.System;
      _buttonFileDialog.Font      =  new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0 );
      _buttonFileDialog.Location  =  new Point( 563, 0 );
      _buttonFileDialog.Margin    =  new Padding( 0 );
      _buttonFileDialog.Name      =  "_buttonFileDialog";
      _buttonFileDialog.Size      =  new Size( 24, 21 );
      _buttonFileDialog.TabIndex  =  1;
      _buttonFileDialog.Text      =  "...";
      _buttonFileDialog.Click     += _buttonFileDialog_Click;

      // _labelFile
      _labelFile.Dock      = DockStyle.Top;
      _labelFile.Location  = new Point( 0, 0 );
      _labelFile.Margin    = new Padding( 0, 0, 0, 4 );
      _labelFile.Name      = "_labelFile";
      _labelFile.Size      = new Size( 104, 24 );
      _labelFile.TabIndex  = 5;
      _labelFile.Text      = "Datei:";
      _labelFile.TextAlign = ContentAlignment.MiddleLeft;

      // _panelSettings
      _panelSettings.Controls.Add( _groupBoxSettings );
      _panelSettings.Dock     = DockStyle.Fill;
      _panelSettings.Location = new Point( 0, 44 );
      _panelSettings.Name     = "_panelSettings";
      _panelSettings.Padding  = new Padding( 8, 0, 8, 8 );
      _panelSettings.Size     = new Size( 603, 196 );
      _panelSettings.TabIndex = 1;

      // _groupBoxSettings
      _groupBoxSettings.Dock      = DockStyle.Fill;
      _groupBoxSettings.FlatStyle = FlatStyle.System;
      _groupBoxSettings.Location  = new Point( 8, 0 );
      _groupBoxSettings.Name      = "_groupBoxSettings";
      _groupBoxSettings.Padding   = new Padding( 8 );
      _groupBoxSettings.Size      = new Size( 587, 188 );
      _groupBoxSettings.TabIndex  = 1;
      _groupBoxSettings.TabStop   = false;
      _groupBoxSettings.Text      = "Einstellungen";

      // _panelButtons
      _panelButtons.Controls.Add( _panelAdditionalButtons );
      _panelButtons.Controls.Add( _flowLayoutPanelButtonsDefault );
      _panelButtons.Dock     = DockStyle.Bottom;
      _panelButtons.Location = new Point( 0, 240 );
      _panelButtons.Name     = "_panelButtons";
      _panelButtons.Size     = new Size( 603, 32 );
      _panelButtons.TabIndex = 2;

      // _panelAdditionalButtons
      _panelAdditionalButtons.Dock     = DockStyle.Fill;
      _panelAdditionalButtons.Location = new Point( 0, 0 );
      _panelAdditionalButtons.Name     = "_panelAdditionalButtons";
      _panelAdditionalButtons.Size     = new Size( 392, 32 );
      _panelAdditionalButtons.TabIndex = 0;

      // _flowLayoutPanelButtonsDefault
      _flowLayoutPanelButtonsDefault.Controls.Add( _multiTextButtonIO );
      _flowLayoutPanelButtonsDefault.Controls.Add( _buttonCancel );
      _flowLayoutPanelButtonsDefault.Dock          = DockStyle.Right;
      _flowLayoutPanelButtonsDefault.FlowDirection = FlowDirection.RightToLeft;
      _flowLayoutPanelButtonsDefault.Location      = new Point( 392, 0 );
      _flowLayoutPanelButtonsDefault.Margin        = new Padding( 0, 3, 3, 3 );
      _flowLayoutPanelButtonsDefault.Name          = "_flowLayoutPanelButtonsDefault";
      _flowLayoutPanelButtonsDefault.Size          = new Size( 211, 32 );
      _flowLayoutPanelButtonsDefault.TabIndex      = 1;
      _flowLayoutPanelButtonsDefault.WrapContents  = false;

      // _multiTextButtonIO
      _multiTextButtonIO.Enabled                 =  false;
      _multiTextButtonIO.FlatStyle               =  FlatStyle.System;
      _multiTextButtonIO.Location                =  new Point( 107, 3 );
      _multiTextButtonIO.Margin                  =  new Padding( 0, 3, 8, 3 );
      _multiTextButtonIO.Name                    =  "_multiTextButtonIO";
      _multiTextButtonIO.Size                    =  new Size( 96, 24 );
      _multiTextButtonIO.TabIndex                =  0;
      _multiTextButtonIO.Text                    =  "Importieren";
      _multiTextButtonIO.Texts                   =  new[] { "Importieren", "Exportieren" };
      _multiTextButtonIO.UseVisualStyleBackColor =  true;
      _multiTextButtonIO.Click                   += _multiTextButtonIO_Click;

      // _buttonCancel
      _buttonCancel.Anchor    =  AnchorStyles.Bottom | AnchorStyles.Right;
      _buttonCancel.FlatStyle =  FlatStyle.System;
      _buttonCancel.Font      =  new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0 );
      _buttonCancel.Location  =  new Point( 3, 3 );
      _buttonCancel.Margin    =  new Padding( 0, 3, 8, 3 );
      _buttonCancel.Name      =  "_buttonCancel";
      _buttonCancel.Size      =  new Size( 96, 24 );
      _buttonCancel.TabIndex  =  1;
      _buttonCancel.Text      =  "Abbrechen";
      _buttonCancel.Click     += _buttonCancel_Click;

      // ControlFileIO
      AutoScaleDimensions = new SizeF( 6F, 13F );
      AutoScaleMode       = AutoScaleMode.Font;
      Controls.Add( _panelSettings );
      Controls.Add( _panelButtons );
      Controls.Add( _panelFile );
      Name = "ControlFileIO";
      Size = new Size( 603, 272 );
      _panelFile.ResumeLayout( false );
      _tableLayoutPanelFile.ResumeLayout( false );
      _tableLayoutPanelFile.PerformLayout();
      _panelSettings.ResumeLayout( false );
      _panelButtons.ResumeLayout( false );
      _flowLayoutPanelButtonsDefault.ResumeLayout( false );
      ResumeLayout( false );
    }
  }
}
