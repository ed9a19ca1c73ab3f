namespace LanvaVan.Payment.AllocateBankMovements
{
   partial class ControlBankMovementAllocations
   {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._grid = new C1.Win.C1FlexGrid.C1FlexGrid();
            this._comboBoxOpenItem = new LanvaVan.MelnoFen.Lib.ComboBoxMelnoFen();
            this._comboBoxAccountType = new LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObject();
            this._comboBoxAccount = new LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObject();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this._grid.AllowAddNew = true;
            this._grid.AllowDelete = true;
            this._grid.AllowFiltering = true;
            this._grid.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.Columns;
            this._grid.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this._grid.AutoResize = false;
            this._grid.ColumnInfo = "26,0,0,0,0,105,Columns:0{Name:\"ColSelect\";Caption:\"\";DataType:System.Boolean;}\t1{Nam" +
    "e:\"ColEntryDate\";Caption:\"Eingabe\";Format:\"d\";Visible:False;DataType:System.Dat" +
    "eTime;}\t2{Name:\"ColValueDate\";Caption:\"Gültig\";Format:\"d\";DataType:System.DateT" +
    "ime;}\t3{Name:\"ColPurpose\";Caption:\"Verwendungszweck\";Width:180;DataType:System.St" +
    "ring;}\t4{Name:\"ColAmount\";Caption:\"Betrag\";Width:90;Format:\"N2\";TextAlign:GeneralR" +
    "ight;DataType:System.Decimal;DataMap:\"Auto\";TotalFunction:Sum;}\t5{Name:\"ColCurrency" +
    "\";Caption:\"Währung\";DataType:System.String;DataMap:\"Auto\";}\t6{Name:\"ColPrimaNota\";C" +
    "aption:\"Primanota\";DataType:System.Double;DataMap:\"Auto\";}\t7{Name:\"ColTransactionTy" +
    "pe\";Caption:\"Typ\";Visible:False;DataType:System.String;DataMap:\"Auto\";}\t8{Name:\"ColSo" +
    "rtCode\";Caption:\"Bank-Leitzahl\";DataType:System.String;}\t9{Name:\"ColBankAccountNumb" +
    "er\";Caption:\"Bank-Kontonummer\";DataType:System.String;}\t10{Name:\"ColCorrespondentSort" +
    "Code\";Caption:\"Bank-Leitzahl (Gegenkonto)\";DataType:System.String;}\t11{Name:\"ColCorres" +
    "pondentBankAccountNumber\";Caption:\"Bank-Kontonummer (Gegenkonto)\";DataType:System.String" +
    ";}\t12{Name:\"ColCorrespondentName\";Caption:\"Name (Gegenkonto)\";DataType:System.String" +
    ";}\t13{Name:\"ColMandate\";Caption:\"Mandate\";DataType:System.String;}\t14{Name:\"ColEndToE" +
    "ndId\";Caption:\"End-to-End-IDs\";DataType:System.String;}\t15{Name:\"ColBalance\";Caption:\"" +
    "Saldo\";Visible:False;DataType:System.Nullable`1[System.Decimal];TextAlign:GeneralRight;" +
    "}\t16{Name:\"ColAccountTypeNumber\";Caption:\"Kontenart-Nr.\";Visible:False;DataType:Syste" +
    "m.UInt32;DataMap:\"Auto\";}\t17{Name:\"ColAccountTypeName\";Caption:\"Kontenart-Name\";Visi" +
    "ble:False;DataType:System.String;}\t18{Name:\"ColAccountNumber\";Caption:\"Konto-Nr.\";Widt" +
    "h:70;DataType:System.String;DataMap:\"Auto\";}\t19{Name:\"ColAccountName\";Caption:\"Konto\";W" +
    "idth:180;DataType:System.String;}\t20{Name:\"ColOpenItemNumber\";Caption:\"Posten-Nr.\";Width" +
    ":70;DataType:System.String;DataMap:\"Auto\";}\t21{Name:\"ColOpenItemName\";Caption:\"Posten\";W" +
    "idth:180;DataType:System.String;}\t22{Name:\"ColTransmissionTimestamp\";Caption:\"Übergabe\";" +
    "Format:\"d\";DataType:System.DateTime;}\t23{Name:\"ColTransmissionNote\";Caption:\"Bemerkung" +
    " zur Übergabe\";Visible:False;DataType:System.String;}\t24{Name:\"ColTransmissionUid\";Capt" +
    "ion:\"Auftrags-ID\";Visible:False;DataType:System.String;}\t25{Name:\"ColRating\";Caption:\"Bewertung\";DataType" +
    ":System.Double;}}";
            this._grid.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
            this._grid.ExtendLastCol = true;
            this._grid.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
            this._grid.Location = new System.Drawing.Point(3, 3);
            this._grid.Name = "_grid";
            this._grid.ShowCursor = true;
            this._grid.Size = new System.Drawing.Size(904, 305);
            this._grid.Styles.Alternate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._grid.Tree.Indent = 0;
            // 
            // comboBoxOpenItem
            // 
            this._comboBoxOpenItem.ColumnCount = 5;
            this._comboBoxOpenItem.Location = new System.Drawing.Point(131, 202);
            this._comboBoxOpenItem.Name = "_comboBoxOpenItem";
            this._comboBoxOpenItem.Size = new System.Drawing.Size(216, 27);
            this._comboBoxOpenItem.TabIndex = 2;
            this._comboBoxOpenItem.SelectedChanged += new System.EventHandler(this.ComboBoxOpenItem_SelectedChanged);
            // 
            // comboBoxAccountType
            // 
            this._comboBoxAccountType.Location = new System.Drawing.Point(212, 27);
            this._comboBoxAccountType.Name = "_comboBoxAccountType";
            this._comboBoxAccountType.Size = new System.Drawing.Size(160, 26);
            this._comboBoxAccountType.TabIndex = 1;
            this._comboBoxAccountType.SelectedChanged += new System.EventHandler(this.ComboBoxAccountType_SelectedChanged);
            // 
            // comboBoxAccountNumber
            // 
            this._comboBoxAccount.Location = new System.Drawing.Point(156, 60);
            this._comboBoxAccount.Name = "_comboBoxAccount";
            this._comboBoxAccount.Size = new System.Drawing.Size(216, 27);
            this._comboBoxAccount.TabIndex = 0;
            this._comboBoxAccount.SelectedChanged += new System.EventHandler(this.ComboBoxAccount_SelectedChanged);
            // 
            // ControlBankMovementAllocations
            // 
            this.Controls.Add(this._comboBoxOpenItem);
            this.Controls.Add(this._comboBoxAccountType);
            this.Controls.Add(this._comboBoxAccount);
            this.Controls.Add(this._grid);
            this.Name = "ControlBankMovementAllocations";
            this.Size = new System.Drawing.Size(910, 311);
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private C1.Win.C1FlexGrid.C1FlexGrid _grid;
        private MelnoFen.Lib.ComboBoxMelnoFen _comboBoxOpenItem;
        private MelnoFen.Lib.ComboBoxVisibleUniqueObject _comboBoxAccountType;
        private MelnoFen.Lib.ComboBoxVisibleUniqueObject _comboBoxAccount;
    }
}
