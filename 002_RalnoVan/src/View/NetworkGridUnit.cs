/*
 * Lists the access points held by the network controller's shared sortable list in a data grid,
 * and decides which of them are graphed through a three-state header checkbox and per-network
 * choices. The constructor binds the grid, copies the saved checked MAC values, builds the header
 * checkbox and subscribes to controller, model, grid and data-window events, which Dispose removes
 * again through DetachEvents. Header changes and newly added access points set each
 * AccessPoint.Graph and raise ApCheckedEvent. Per-network choices persist in
 * Settings.Default.CheckedWifi keyed by MAC value, and the header state persists as -1, 0 or 1.
 * Custom painting draws gradient headers with sort arrows, and GetReportHtmlTable exports the
 * visible columns as strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;
using RalnoVan.Properties;

namespace RalnoVan.View
{
    public sealed partial class NetworkGridUnit : ChanalyzerBaseView
    {
        private IContainer components = null;
        private DataGridView dataGridView;
        private Label hintLabel;
        private DataGridViewCheckBoxColumn graphColumn;
        private DataGridViewTextBoxColumn SSIDColumn;
        private SparkLineColumn Spark;
        private DataGridViewTextBoxColumn ChannelColumn;
        private DataGridViewTextBoxColumn MACColumn;
        private DataGridViewTextBoxColumn PrivacyColumn;
        private DataGridViewTextBoxColumn TimeColumn;
        private DataGridViewTextBoxColumn vendorColumn;
        private DataGridViewTextBoxColumn SignalQualityColumn;
        private DataGridViewTextBoxColumn SupportedRatesColumn;
        private DataGridViewTextBoxColumn MaxRateColumns;
        private DataGridViewTextBoxColumn NetworkTypeColumn;
        private DataGridViewTextBoxColumn ModeColumn;

        public NetworkGridUnit()
            : base()
        {
            this.InitializeComponent();

            // This must follow InitializeComponent, because the setter assigns the list to
            // dataGridView.DataSource and hooks its ListChanged event.
            this.MyDataModel = NetworkController.Instance.MyDataModel;

            NetworkController.Instance.AccessPointAddedEvent += NetworkController_AccessPointAddedEvent;

            dataGridView.ForeColor = ColorSchemes.Instance.MyDisplayScheme.TableForeColor;
            // On a first run the stored set can be null; an empty set is created so the Contains,
            // Add and Remove calls later in this class have a set to work on.
            if (Settings.Default.CheckedWifi == null)
                Settings.Default.CheckedWifi = new HashSet<long>();

            //AP Grid Specific Functionality
            dataGridView.AutoGenerateColumns = false;
            // This copy is taken once and is not written anywhere else in this class, so the
            // Indeterminate header state restores the choices saved before this view opened.
            this.MyRecentNetworksChecked = new HashSet<long>();
            foreach (long l in Settings.Default.CheckedWifi)
                this.MyRecentNetworksChecked.Add(l);
            // This runs after the model is bound and the copy is made. Setting the checkbox state
            // raises CheckStateChanged, whose handler loops over MyDataModel and reads
            // MyRecentNetworksChecked.
            this.InitializeHeaderCheckBox();

            dataGridView.CellContentClick += CellContent_Click;
            dataGridView.ColumnHeaderMouseClick += DataGridView_ColumnHeaderMouseClick;

            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent += DataWindow_NetworkDataAlteredEvent;
        }

        #region Properties

        public CheckBox MyHeaderCheckBox { get; set; }

        /// <summary>
        /// Holds the MAC values that were checked at construction; only the Indeterminate branch of
        /// the header handler reads it.
        /// </summary>
        private HashSet<long> MyRecentNetworksChecked { get; set; }

        public override string DisplayedName
        {
            get { return Properties.Resources.NetworksTableName; }
        }

        public override DateTime ReportHeadTime
        {
            get { return DataPlayer.Instance.MyDataWindow.MyHeadTime; }
        }

        public override DateTime ReportTailTime
        {
            get { return DataPlayer.Instance.MyDataWindow.MyTailTime; }
        }

        /// <summary>
        /// An empty stored description falls back to the default resource text, and the setter
        /// writes settings to disk straight away.
        /// </summary>
        public override string ReportText
        {
            get
            {
                string description = Settings.Default.NetworksTableUserDescription;
                if (description == string.Empty)
                {
                    description = Properties.Resources.NetworksTableDefaultDescription;
                }
                return description;
            }
            set
            {
                Settings.Default.NetworksTableUserDescription = value;
                Settings.Default.Save();
            }
        }

        public override string DefaultReportText
        {
            get { return Properties.Resources.NetworksTableDefaultDescription; }
        }

        private SortableBindingList<AccessPoint> _myDataModel;
        public SortableBindingList<AccessPoint> MyDataModel 
        {
            get { return _myDataModel; }
            set
            {
                // A null value is ignored and keeps the current list; a non-null list is rebound
                // and gets its own ListChanged handler.
                if (value != null) 
                {
                    _myDataModel = value;
                    dataGridView.DataSource = _myDataModel;
                    _myDataModel.ListChanged += MyDataModel_ListChanged;
                }
            }
        }

        private void MyDataModel_ListChanged(object sender, ListChangedEventArgs e)
        {
            // The empty-grid hint shows only while the table has no rows.
            hintLabel.Visible = _myDataModel.Count == 0;
        }

        /// <summary>
        /// A value of -1 means no header has been clicked yet. ColumnHeaderMouseClick sets it, and
        /// DrawHeaderCell draws the sort arrow only on that column.
        /// </summary>
        private int _mySelectedColumnIndex = -1;
        private int MySelectedColumnIndex
        {
            get { return _mySelectedColumnIndex; }
            set { _mySelectedColumnIndex = value; }
        }

        private Color _myLightHeaderColor = Color.FromArgb(204, 204, 204);
        public Color MyLightHeaderColor
        {
            get { return _myLightHeaderColor; }
            set { _myLightHeaderColor = value; }
        }

        /// <summary>
        /// Unlike the light color, setting this one invalidates the grid so the headers repaint at
        /// once.
        /// </summary>
        private Color _darkHeaderColor = Color.FromArgb(154, 154, 154);
        public Color MyDarkHeaderColor
        {
            get { return _darkHeaderColor; }
            set
            {
                _darkHeaderColor = value;
                this.dataGridView.Invalidate();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised once per access point whenever its Graph value is set or announced again; the
        /// args carry that access point.
        /// </summary>
        public event EventHandler<ApCheckedEventArgs> ApCheckedEvent;
        private void InvokeApCheckedEvent(AccessPoint accessPoint)
        {
            if (ApCheckedEvent != null)
            {
                ApCheckedEvent(this, new ApCheckedEventArgs(accessPoint));
            }
        }

        private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.MySelectedColumnIndex = e.ColumnIndex;
        }

        /// <summary>
        /// Indeterminate stores 0 and restores each Graph from the startup copy. Checked or
        /// Unchecked stores 1 or -1, sets every Graph to match, and adds or removes each MAC in
        /// CheckedWifi. Example: with A saved and B not, choosing Unchecked clears both and removes
        /// A from CheckedWifi. Choosing Indeterminate afterwards still graphs A, because the
        /// startup copy holds A. EndEdit then commits any open cell edit.
        /// </summary>
        private void HeaderCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            switch (this.MyHeaderCheckBox.CheckState)
            {
                case CheckState.Indeterminate:
                    Settings.Default.HeaderCheckboxCheckState = 0;
                    foreach (AccessPoint ap in this.MyDataModel)
                    {
                        ap.Graph = this.MyRecentNetworksChecked.Contains(ap.MacAddress.MyValue);
                        InvokeApCheckedEvent(ap);
                    }
                    break;
                default:
                    foreach (AccessPoint ap in this.MyDataModel)
                    {
                        Settings.Default.HeaderCheckboxCheckState = this.MyHeaderCheckBox.Checked ? 1 : -1;

                        ap.Graph = this.MyHeaderCheckBox.Checked;
                        if (ap.Graph && !Settings.Default.CheckedWifi.Contains(ap.MacAddress.MyValue))
                            Settings.Default.CheckedWifi.Add(ap.MacAddress.MyValue);
                        else if (!ap.Graph && Settings.Default.CheckedWifi.Contains(ap.MacAddress.MyValue))
                            Settings.Default.CheckedWifi.Remove(ap.MacAddress.MyValue);
                        InvokeApCheckedEvent(ap);
                    }
                    break;
            }
            dataGridView.EndEdit();
        }

        /// <summary>
        /// For each new access point, the row whose MAC cell text equals the access point's
        /// MacAddress text has its graph cell's Selected flag set from CheckedWifi. After that, the
        /// header state decides Graph, and ApCheckedEvent is raised.
        /// </summary>
        private void NetworkController_AccessPointAddedEvent(object sender, AccessPointAddedEventArgs e)
        {
            foreach (AccessPoint accessPoint in e.NewAccessPoints)
            {

                // Find the graph column.
                DataGridViewColumn graphColumn =
                    dataGridView.Columns["graphColumn"];
                // Should this one be graphed?
                bool graph =
                    Settings.Default.CheckedWifi.Contains(
                    accessPoint.MacAddress.MyValue);
                // Find the correct AP in the grid.
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // The MAC column is found by its Name "MAC" from InitializeComponent, not by
                    // its field name.
                    DataGridViewCell cell = dataGridView[
                        dataGridView.Columns["MAC"].Index, row.Index];

                    // Found it.
                    if (cell.FormattedValue.ToString().Equals(accessPoint.MacAddress.ToString()))
                    {
                        // Select checkbox if appropriate.
                        dataGridView[graphColumn.Index, row.Index].Selected =
                            graph;
                        break;
                    }
                }
                // The client can turn off graphing for all APs by using the header checkbox.
                if (this.MyHeaderCheckBox.CheckState == CheckState.Checked)
                {
                    accessPoint.Graph = true;
                }
                else if (this.MyHeaderCheckBox.CheckState == CheckState.Unchecked)
                {
                    accessPoint.Graph = false;
                }
                else
                {
                    // Indeterminate reads the live CheckedWifi set here, not the startup copy the
                    // header handler uses.
                    accessPoint.Graph = Settings.Default.CheckedWifi.Contains(accessPoint.MacAddress.MyValue);
                }
                InvokeApCheckedEvent(accessPoint);
            }
        }
        #endregion
        /// <summary>
        /// Data changes only trigger a repaint; the bound list supplies the row values.
        /// </summary>
        private void DataWindow_NetworkDataAlteredEvent(object sender, DataWindowDataEventArgs<NetworkData> e)
        {

            dataGridView.Invalidate();
        }

        /// <summary>
        /// Cells whose column is bound to the property "Spark" go to DrawGraphCell, and so do the
        /// graph column's cells. The header row, index -1, is painted by hand. Every other cell
        /// keeps default painting, since Handled stays false.
        /// </summary>
        private void NetworkGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string columnName = dataGridView.Columns[e.ColumnIndex].DataPropertyName;
            if (columnName.Equals("Spark") && e.RowIndex >= 0)
            {
                DrawGraphCell(e);
            }
            else if (e.RowIndex == -1)
            {
                DrawHeaderCell(e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Below 500 pixels wide, columns size to their headers so the grid scrolls instead of
            // squeezing them; otherwise they fill the width.
            this.dataGridView.AutoSizeColumnsMode = (this.Width < 500) ? DataGridViewAutoSizeColumnsMode.ColumnHeader : DataGridViewAutoSizeColumnsMode.Fill;
            // Keeps the empty-grid hint centred after every resize.
            hintLabel.Location = new Point(((Width - hintLabel.Width) / 2), ((Height - hintLabel.Height) / 2));
        }

        private void DetachEvents()
        {
            // The controller, its data model and the data player are long-lived singletons. Their
            // events hold a reference to this view until these handlers are removed.
            NetworkController.Instance.AccessPointAddedEvent -= NetworkController_AccessPointAddedEvent;
            MyDataModel.ListChanged -= MyDataModel_ListChanged;
            // Clearing DataSource drops the grid's binding to the shared list, which outlives this
            // view.
            dataGridView.DataSource = null;
            this.MyHeaderCheckBox.CheckStateChanged -= HeaderCheckBox_CheckStateChanged;
            dataGridView.CellContentClick -= CellContent_Click;
            dataGridView.ColumnHeaderMouseClick -= DataGridView_ColumnHeaderMouseClick;
            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= DataWindow_NetworkDataAlteredEvent;
        }

        /// <summary>
        /// Setting Handled suppresses the default header background. A vertical gradient is filled,
        /// plus a sort arrow from the model's CurrSortDirection on the last clicked column, except
        /// the graph column. A faint right-edge separator follows, and then only the content, error
        /// icon and focus are painted over it.
        /// </summary>
        private void DrawHeaderCell(DataGridViewCellPaintingEventArgs e)
        {
            e.Handled = true;
            Rectangle rect = e.CellBounds;
            //if we're painting the selected column and it's not the graph column,
            //then draw the sort indicator as well
            if (MySelectedColumnIndex != -1 && e.ColumnIndex == MySelectedColumnIndex &&
                e.ColumnIndex != dataGridView.Columns["graphColumn"].Index)
            {
                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(
                    new Point(rect.Left, rect.Top - 1), new Point(rect.Left, rect.Bottom),
                    this.MyLightHeaderColor, this._darkHeaderColor))
                {
                    e.Graphics.FillRectangle(gradientBrush, rect);
                }
                if (MyDataModel.CurrSortDirection == ListSortDirection.Descending)
                {
                    e.Graphics.DrawImage(RalnoVan.Properties.Resources.sortDescending,
                        e.CellBounds.Left, e.CellBounds.Top + 2);
                }
                else
                {
                    e.Graphics.DrawImage(RalnoVan.Properties.Resources.sortAscending,
                        e.CellBounds.Left, e.CellBounds.Top + 2);
                }
            }
            else
            {
                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(
                    new Point(rect.Left, rect.Top - 1), new Point(rect.Left, rect.Bottom),
                    this.MyLightHeaderColor, this._darkHeaderColor))
                {
                    e.Graphics.FillRectangle(gradientBrush, rect);
                }
            }
            // An alpha of 45 makes the separator a faint dark line on the gradient.
            using (Pen pen = new Pen(Color.FromArgb(45, 0, 0, 0)))
            {
                e.Graphics.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 2);
            }
            e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.Focus);
        }

        /// <summary>
        /// Row 0 holds the headers and each later row holds one grid row. columnIndex is indexed by
        /// DisplayIndex and stores the column's Index, so output follows the order the user dragged
        /// columns into. Example: with SSID dragged to first place, columnIndex[0] holds SSID's
        /// Index and SSID comes first. Hidden columns and blank headers, such as the graph column,
        /// are left out.
        /// </summary>
        public override string[][] GetReportHtmlTable()
        {
            string[][] report = new string[dataGridView.Rows.Count + 1][];
            int[] columnIndex = new int[dataGridView.Columns.Count];
            for (int i = 0; i < columnIndex.Length; ++i)
            {
                columnIndex[i] = -1;
            }
            //save headers
            int numMatches = 0;
            // Only visible columns with a non-blank header are exported; numMatches sets the width
            // of every report row.
            for (int j = 0; j < dataGridView.Columns.Count; ++j)
            {
                if (dataGridView.Columns[j].Visible == true && dataGridView.Columns[j].HeaderText.Trim() != "")
                {
                    columnIndex[dataGridView.Columns[j].DisplayIndex] = dataGridView.Columns[j].Index;
                    numMatches++;
                }
            }
            int matchPosition = 0;
            report[0] = new string[numMatches];
            for (int j = 0; j < columnIndex.Length; ++j)
            {
                Console.WriteLine(columnIndex[j]);
                if (columnIndex[j] != -1)
                {
                    report[0][matchPosition++] = dataGridView.Columns[columnIndex[j]].HeaderText;
                }
            }
            //save rows
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                matchPosition = 0;
                report[row.Index + 1] = new string[numMatches];
                DataGridViewColumn dataGridViewColumn;
                for (int j = 0; j < columnIndex.Length; ++j)
                {
                    if (columnIndex[j] != -1)
                    {
                        dataGridViewColumn = dataGridView.Columns[columnIndex[j]];
                        // The RSSI column is exported from the model's Rssi value, not the cell's
                        // formatted text. This relies on grid row indexes matching list indexes.
                        if (dataGridViewColumn.HeaderText == Properties.Resources.ColNameRssi)
                        {
                            if (MyDataModel[row.Index].Rssi.ToString() != null)
                            {
                                report[row.Index + 1][matchPosition++] = MyDataModel[row.Index].Rssi.ToString();
                            }
                        }
                        else
                        {
                            if (dataGridView[columnIndex[j], row.Index].FormattedValue.ToString() != null)
                            {
                                report[row.Index + 1][matchPosition++] = dataGridView[columnIndex[j], row.Index].FormattedValue.ToString();
                            }
                        }
                    }
                }
            }
            return report;
        }

        /// <summary>
        /// Announces every access point again without changing Graph, so listeners can rebuild from
        /// the current values.
        /// </summary>
        public void GraphCheckedNetworks()
        {
            foreach (AccessPoint ap in MyDataModel)
            {
                InvokeApCheckedEvent(ap);
            }
        }

        public override ReportType ReportType()
        {
            return (View.ReportType.Table);
        }

        public override bool IsReportable()
        {
            return true;
        }

        /// <summary>
        /// Calls from other threads are marshalled to the UI thread through Invoke, which blocks
        /// until the call runs there.
        /// </summary>
        public void EnableAllAps(bool b)
        {
            if (InvokeRequired)
            {
                Invoke(new EnableAllApsHandler(EnableAllAps), new object[] { b });
            }
            else
            {
                // Only Checked or Unchecked can be reached from here; Indeterminate is not. The
                // state is set, not Checked, since Mono raises CheckStateChanged only for that.
                MyHeaderCheckBox.CheckState = b ? CheckState.Checked : CheckState.Unchecked;
            }
        }


        private delegate void EnableAllApsHandler(bool b);

        /// <summary>
        /// The 13-by-13 checkbox is a child of the grid at (10, 5), over the graph column's header.
        /// Its handler is hooked before the state is restored, so restoring a saved state raises
        /// CheckStateChanged and applies it to the model. A negative stored value means Unchecked,
        /// a positive one Checked, and zero Indeterminate.
        /// </summary>
        private void InitializeHeaderCheckBox()
        {
            //make checkbox
            this.MyHeaderCheckBox = new CheckBox();
            this.MyHeaderCheckBox.ThreeState = true;
            this.MyHeaderCheckBox.Size = new Size(13, 13);
            this.MyHeaderCheckBox.Location = new System.Drawing.Point(10, 5);
            this.MyHeaderCheckBox.CheckStateChanged += HeaderCheckBox_CheckStateChanged;
            this.dataGridView.Controls.Add(this.MyHeaderCheckBox);

            int checkState = Settings.Default.HeaderCheckboxCheckState;
            if (checkState < 0)
            {
                this.MyHeaderCheckBox.CheckState = CheckState.Unchecked;
                return;
            }
            if (checkState > 0)
            {
                this.MyHeaderCheckBox.CheckState = CheckState.Checked;
                return;
            }
            this.MyHeaderCheckBox.CheckState = CheckState.Indeterminate;
        }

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
            // Also reached when the parent form disposes its controls.
            if (disposing)
                DetachEvents();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid and its columns. The column Names "graphColumn" and "MAC" and the RSSI
        /// header resource text are looked up elsewhere in this class, so changing them changes
        /// painting, row lookup and the report.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingRowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle sparkStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle timeStyle = new DataGridViewCellStyle();
            this.dataGridView = new DataGridView();
            this.graphColumn = new DataGridViewCheckBoxColumn();
            this.SSIDColumn = new DataGridViewTextBoxColumn();
            this.Spark = new SparkLineColumn();
            this.ChannelColumn = new DataGridViewTextBoxColumn();
            this.MACColumn = new DataGridViewTextBoxColumn();
            this.PrivacyColumn = new DataGridViewTextBoxColumn();
            this.TimeColumn = new DataGridViewTextBoxColumn();
            this.vendorColumn = new DataGridViewTextBoxColumn();
            this.SignalQualityColumn = new DataGridViewTextBoxColumn();
            this.SupportedRatesColumn = new DataGridViewTextBoxColumn();
            this.MaxRateColumns = new DataGridViewTextBoxColumn();
            this.NetworkTypeColumn = new DataGridViewTextBoxColumn();
            this.ModeColumn = new DataGridViewTextBoxColumn();
            this.hintLabel = new Label();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = Color.FromArgb(25, 25, 25);
            alternatingRowsStyle.SelectionBackColor = Color.FromArgb(55, 55, 55);
            alternatingRowsStyle.SelectionForeColor = Color.WhiteSmoke;
            this.dataGridView.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.BackgroundColor = Color.Black;
            this.dataGridView.BorderStyle = BorderStyle.Fixed3D;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = Color.Gray;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.Padding = new Padding(4, 0, 0, 0);
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.dataGridView.ColumnHeadersHeight = 22;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.graphColumn,
                this.SSIDColumn,
                this.Spark,
                this.ChannelColumn,
                this.MACColumn,
                this.PrivacyColumn,
                this.TimeColumn,
                this.vendorColumn,
                this.SignalQualityColumn,
                this.SupportedRatesColumn,
                this.MaxRateColumns,
                this.NetworkTypeColumn,
                this.ModeColumn});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = Color.Black;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = Color.LimeGreen;
            defaultCellStyle.SelectionBackColor = Color.FromArgb(55, 55, 55);
            defaultCellStyle.SelectionForeColor = Color.WhiteSmoke;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = defaultCellStyle;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.GridColor = Color.FromArgb(40, 40, 40);
            this.dataGridView.Location = new Point(0, 0);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = Color.DimGray;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.dataGridView.RowHeadersVisible = false;
            rowsStyle.BackColor = Color.Black;
            rowsStyle.SelectionBackColor = Color.FromArgb(55, 55, 55);
            rowsStyle.SelectionForeColor = Color.WhiteSmoke;
            this.dataGridView.RowsDefaultCellStyle = rowsStyle;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.Size = new Size(797, 370);
            this.dataGridView.TabIndex = 3;
            this.dataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(this.DataGridView_ColumnHeaderMouseClick);
            this.dataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this.NetworkGrid_CellPainting);
            // 
            // graphColumn
            // 
            this.graphColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.graphColumn.DataPropertyName = "Spark";
            this.graphColumn.FillWeight = 50F;
            this.graphColumn.Frozen = true;
            this.graphColumn.HeaderText = "";
            this.graphColumn.MinimumWidth = 30;
            this.graphColumn.Name = "graphColumn";
            this.graphColumn.Resizable = DataGridViewTriState.False;
            this.graphColumn.Width = 30;
            // 
            // SSIDColumn
            // 
            this.SSIDColumn.DataPropertyName = "Ssid";
            this.SSIDColumn.FillWeight = 120F;
            this.SSIDColumn.HeaderText = "SSID";
            this.SSIDColumn.MinimumWidth = 65;
            this.SSIDColumn.Name = "SSIDColumn";
            // 
            // Spark
            // 
            this.Spark.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Spark.DataPropertyName = "Rssi";
            sparkStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.Spark.DefaultCellStyle = sparkStyle;
            this.Spark.HeaderText = Properties.Resources.ColNameRssi;
            this.Spark.MinimumWidth = 50;
            this.Spark.Name = "Rssi";
            this.Spark.ReadOnly = true;
            this.Spark.Resizable = DataGridViewTriState.True;
            this.Spark.SortMode = DataGridViewColumnSortMode.Automatic;
            this.Spark.Width = 82;
            // 
            // ChannelColumn
            // 
            this.ChannelColumn.DataPropertyName = "Channel";
            this.ChannelColumn.FillWeight = 70F;
            this.ChannelColumn.HeaderText = "Channel";
            this.ChannelColumn.MinimumWidth = 60;
            this.ChannelColumn.Name = "ChannelColumn";
            // 
            // MACColumn
            // 
            this.MACColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.MACColumn.DataPropertyName = "MacAddress";
            this.MACColumn.HeaderText = "MAC Address";
            this.MACColumn.MinimumWidth = 60;
            this.MACColumn.Name = "MAC";
            // 
            // PrivacyColumn
            // 
            this.PrivacyColumn.DataPropertyName = "Privacy";
            this.PrivacyColumn.FillWeight = 50F;
            this.PrivacyColumn.HeaderText = "Privacy";
            this.PrivacyColumn.MinimumWidth = 57;
            this.PrivacyColumn.Name = "PrivacyColumn";
            // 
            // TimeColumn
            // 
            this.TimeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.TimeColumn.DataPropertyName = "LastSeen";
            timeStyle.Format = "HH:mm:ss";
            timeStyle.NullValue = null;
            this.TimeColumn.DefaultCellStyle = timeStyle;
            this.TimeColumn.FillWeight = 80F;
            this.TimeColumn.HeaderText = "Last Seen";
            this.TimeColumn.MinimumWidth = 20;
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.Width = 58;
            // 
            // vendorColumn
            // 
            this.vendorColumn.DataPropertyName = "Vendor";
            this.vendorColumn.FillWeight = 80F;
            this.vendorColumn.HeaderText = "Vendor";
            this.vendorColumn.MinimumWidth = 55;
            this.vendorColumn.Name = "vendorColumn";
            // 
            // SignalQualityColumn
            // 
            this.SignalQualityColumn.DataPropertyName = "SignalQuality";
            this.SignalQualityColumn.FillWeight = 80F;
            this.SignalQualityColumn.HeaderText = "Signal Quality";
            this.SignalQualityColumn.MinimumWidth = 15;
            this.SignalQualityColumn.Name = "SignalQualityColumn";
            this.SignalQualityColumn.Visible = false;
            // 
            // SupportedRatesColumn
            // 
            this.SupportedRatesColumn.DataPropertyName = "SupportedRates";
            this.SupportedRatesColumn.HeaderText = "Supported Rates";
            this.SupportedRatesColumn.MinimumWidth = 70;
            this.SupportedRatesColumn.Name = "SupportedRatesColumn";
            // 
            // MaxRateColumns
            // 
            this.MaxRateColumns.DataPropertyName = "MaxRate";
            this.MaxRateColumns.FillWeight = 70F;
            this.MaxRateColumns.HeaderText = "Max Rate";
            this.MaxRateColumns.MinimumWidth = 40;
            this.MaxRateColumns.Name = "MaxRateColumns";
            // 
            // NetworkTypeColumn
            // 
            this.NetworkTypeColumn.DataPropertyName = "NetworkType";
            this.NetworkTypeColumn.FillWeight = 80F;
            this.NetworkTypeColumn.HeaderText = "Network Type";
            this.NetworkTypeColumn.MinimumWidth = 60;
            this.NetworkTypeColumn.Name = "NetworkTypeColumn";
            // 
            // ModeColumn
            // 
            this.ModeColumn.DataPropertyName = "Mode";
            this.ModeColumn.HeaderText = "Mode";
            this.ModeColumn.Name = "ModeColumn";
            this.ModeColumn.Visible = false;
            // 
            // hintLabel
            // 
            this.hintLabel.AutoSize = true;
            this.hintLabel.BackColor = Color.Black;
            this.hintLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.hintLabel.ForeColor = Color.White;
            this.hintLabel.Location = new Point(165, 104);
            this.hintLabel.MaximumSize = new Size(280, 0);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new Size(175, 13);
            this.hintLabel.TabIndex = 4;
            this.hintLabel.Text = "Start a scan to list nearby networks.";
            this.hintLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // NetworkGridUnit
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.hintLabel);
            this.Controls.Add(this.dataGridView);
            this.Name = "NetworkGridUnit";
            this.Size = new Size(797, 370);
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
