/*
 * Draws a waterfall display: each sweep line's RSSI values become colored pixels in one row of a
 * bitmap, and the bitmap is then stretched onto the graph area. UpdateView fills the bitmap from a
 * WaterfallLineCollection while holding locks on both the collection and the bitmap, and records
 * the collection's head and tail times. DrawData takes the bitmap lock too, so it scales the
 * bitmap onto the graph between line writes. DrawYAxis labels time ticks counted back from the
 * head time. ResetView or InitializeMyDataBitmap must run before UpdateView, because they create
 * the bitmap and the aggregate array that UpdateView writes into.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Model;
using RalnoVan.Properties;
using RalnoVan.Controller;
using RalnoVan.Report;

namespace RalnoVan.View
{
  public class WaterfallView : SpectrumAnalyzerView
  {
    #region Properties

    /// <summary>
    /// One pixel column per reading and one row per waterfall line; it also serves as the lock
    /// shared by UpdateView and DrawData.
    /// </summary>
    private Bitmap MyBitmap { get; set; }
    /// <summary>
    /// Row count of the bitmap, set by InitializeMyDataBitmap; DrawData uses it as the source
    /// height unless ScaleToCurrentData is on.
    /// </summary>
    private int _maxWaterfallLines;
    /// <summary>
    /// Number of lines in the last collection drawn, reset to zero by ResetView; it is the source
    /// height when ScaleToCurrentData is set.
    /// </summary>
    private int _currentNumWaterfallLines;
    /// <summary>
    /// Span covered by the Y axis; DrawYAxis divides the graph height by it and picks the tick
    /// spacing from it.
    /// </summary>
    private TimeSpan _myTimeSpan = TimeSpan.FromSeconds(10);
    public TimeSpan MyTimeSpan
    {
      get { return _myTimeSpan; }
      set { _myTimeSpan = value; }
    }

    /// <summary>
    /// Head and tail times are copied from the collection by UpdateView; DrawYAxis draws nothing
    /// while MyHeadTime is DateTime.MinValue.
    /// </summary>
    public DateTime MyHeadTime = DateTime.Now;
    public DateTime MyTailTime = DateTime.MinValue;

    private ToolStripLabel _legendMinLabel;

    /// <summary>
    /// Optional label set from outside; UpdateLegend fills it only when it is not null.
    /// </summary>
    public ToolStripLabel LegendMinLabel
    {
      get { return _legendMinLabel; }
      set { _legendMinLabel = value; }
    }

    private ToolStripLabel _legendMaxLabel;

    public ToolStripLabel LegendMaxLabel
    {
      get { return _legendMaxLabel; }
      set { _legendMaxLabel = value; }
    }

    private ToolStripLabel _legendImageLabel;

    public ToolStripLabel LegendImageLabel
    {
      get { return _legendImageLabel; }
      set { _legendImageLabel = value; }
    }

    private float MaxAmpEver { get; set; }
    private float MinAmpEver { get; set; }

    private bool _scaleToCurrentData;

    /// <summary>
    /// When true, DrawData uses rows 0 to the current line count minus one as its source, which are
    /// exactly the rows UpdateView wrote.
    /// </summary>
    [Category("Appearance")]
    [Description("Scale to the data in view as opposed to drawing blank area if the datawindow isn't full")]
    [DefaultValue(false)]
    public bool ScaleToCurrentData
    {
      get { return _scaleToCurrentData; }
      set { _scaleToCurrentData = value; }
    }

    private bool _drawTimeLabel;

    [Description("Draw Time [sec] for the Y Axis label")]
    [Category("Appearance")]
    public bool DrawTimeLabel
    {
      get { return _drawTimeLabel; }
      set { _drawTimeLabel = value; }
    }

    /// <summary>
    /// Returns the user's saved description, or the resource default when the saved one is empty;
    /// setting it saves the settings at once.
    /// </summary>
    public override string ReportText
    {
      get
      {
        string text = Settings.Default.WaterfallViewUserDescription;
        if (text == string.Empty)
        {
          text = Properties.Resources.WaterfallViewDefaultDescription;
        }
        return text;
      }
      set
      {
        Settings.Default.WaterfallViewUserDescription = value;
        Settings.Default.Save();
      }
    }

    public override string DefaultReportText
    {
      get { return Properties.Resources.WaterfallViewDefaultDescription; }
    }

    public override string DisplayedName
    {
      get { return "Waterfall View"; }
    }

    #endregion

    #region Constructor_Destructor

    public WaterfallView() : this(false)
    {
    }

    /// <summary>
    /// Turns on user painting with optimized double buffering and sets the data ceiling that tops
    /// the color scale. It also creates the grid bitmap if the control already has a size.
    /// </summary>
    public WaterfallView(Boolean showContextMenu) : base(showContextMenu)
    {
      InitializeComponent();
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

      MinAmpEver = 0.0f;
      MaxAmpEver = -200;

      MyGraphRect = Rectangle.Empty;

      this.Resize += new EventHandler(SpectralView_Resize);
      MyDataCeiling = 168;
      UpdateDimensions();
    }

    private void SpectralView_Resize(object sender, EventArgs e)
    {
      UpdateDimensions();
      Invalidate();
    }

    /// <summary>
    /// Declared new rather than override, so it runs only when called through a WaterfallView
    /// reference; it unhooks the resize handler before the base disposal.
    /// </summary>
    public new void Dispose()
    {
      Resize -= SpectralView_Resize;
      base.Dispose();
    }

    #endregion

    #region Intra-Class "API"

    /// <summary>
    /// Rebuilds the bitmap for the given line count and takes the time span from the player's data
    /// window. Call it whenever the model's line count changes, since UpdateView stops at the first
    /// pixel that falls outside the bitmap.
    /// </summary>
    public void ResetView(int numLinesInModel)
    {
      InitializeMyDataBitmap(numLinesInModel);
      MyTimeSpan = DataPlayer.Instance.MyDataWindow.MyTimeSpan;
      _currentNumWaterfallLines = 0;
    }

    /// <summary>
    /// Replaces the bitmap with a blank 100-row one and repaints; the current line count and the
    /// time span stay as they were.
    /// </summary>
    public void ClearView()
    {
      InitializeMyDataBitmap(100);
      Invalidate();
    }
    /// <summary>
    /// Copies the times and line count, paints each line's RSSI values into its row, stores its
    /// aggregate RSSI, then invalidates. If a pixel lands outside the bitmap, the method returns at
    /// once, leaving the older rows in place and skipping Invalidate.
    /// </summary>
    public void UpdateView(WaterfallLineCollection spectralLines)
    {
      lock (spectralLines)
      {
        MyHeadTime = spectralLines.MyHeadTime;
        MyTailTime = spectralLines.MyTailTime;
        _currentNumWaterfallLines = spectralLines.Count;

        // Lines are drawn from the bottom row upward, so the first line in the collection goes
        // lowest; with 50 lines the first goes to row 49 and the last to row 0.
        int y = spectralLines.Count - 1;

        // The low end of the color scale is the device's expected noise floor, and the high end is
        // MyDataCeiling.
        int min = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi;

        try
        {
          foreach (var line in spectralLines)
          {
            // Taking the lock once per line lets DrawData paint between lines rather than wait for
            // the whole collection.
            lock (MyBitmap)
            {
              int[] rssi = line.Rssi;
              for (int x = 0; x < rssi.Length; x++)
              {
                Color color = ColorCalculator.GetColorUsingAlgorithm(rssi[x], min, MyDataCeiling, true);
                try
                {
                  // SetPixel throws when x or y is outside the bitmap. For example, with 120 lines
                  // in a 100-row bitmap, y starts at 119 and the first pixel fails.
                  MyBitmap.SetPixel(x, y, color);
                }
                catch (ArgumentOutOfRangeException e)
                {
                  return;
                }
              }

              // Uses the same row index as the pixels, so the array must be as long as the bitmap
              // is tall.
              _aggregateRssi[y] = line.AggregateRssi;
            }

            y--;
          }
        }
        catch (InvalidOperationException e)
        {
          // This happens if the spectralLinesCollection changes during enumeration
          // The DataPlayer gets lots of updates at once and sometimes they collide
          // Just skip that update, it will just go to the next update
        }

      }
      Invalidate();
    }
    #endregion

    #region Class Internals

    /// <summary>
    /// One aggregate RSSI per bitmap row, written by UpdateView and reallocated together with the
    /// bitmap.
    /// </summary>
    private int[] _aggregateRssi;
    /// <summary>
    /// Sets the row count, then allocates a matching aggregate array and a bitmap as wide as the
    /// device's readings per sweep. A line count of zero or less makes an allocation throw.
    /// </summary>
    public void InitializeMyDataBitmap(int numLinesInModel)
    {
      _maxWaterfallLines = numLinesInModel;
      _aggregateRssi = new int[_maxWaterfallLines];
      MyBitmap = new Bitmap(IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep, _maxWaterfallLines);
    }

    /// <summary>
    /// The legend text is refreshed on every paint, after the base class has drawn.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      UpdateLegend();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      Invalidate();
    }

    /// <summary>
    /// Stretches a source rectangle of the bitmap over graphRect. Normally all rows are used; with
    /// ScaleToCurrentData only the rows filled by the last update are used, so a partly filled
    /// bitmap covers the whole graph.
    /// </summary>
    protected override void DrawData(Graphics g, Rectangle graphRect, ColorScheme scheme)
    {
      RectangleF myRect;
      if (ScaleToCurrentData == false)
      {
        myRect = new RectangleF(0, 0, IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep, _maxWaterfallLines);
      }
      else
      {
        myRect = new RectangleF(0, 0, IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep, _currentNumWaterfallLines);
      }

      if (MyBitmap != null)
      {
        lock (MyBitmap)
        {
          // High-quality interpolation is used only when rows must be squeezed, for example 300
          // rows into a 200-pixel-tall graph; otherwise low quality is used. The comparison is
          // always against the full row count.
          g.InterpolationMode = (graphRect.Height < _maxWaterfallLines)
                                  ? System.Drawing.Drawing2D.InterpolationMode.High
                                  : System.Drawing.Drawing2D.InterpolationMode.Low;

          g.DrawImage(MyBitmap, graphRect, myRect, GraphicsUnit.Pixel);
        }
      }
    }

    /// <summary>
    /// Walks back from the head time in steps chosen from the span. For each step it draws a label
    /// left of the graph, a dotted grid line across it and a short solid tick at its left edge.
    /// </summary>
    protected override void DrawYAxis(Graphics g, Rectangle graphRect, ColorScheme scheme)
    {
      Pen tickPen = new Pen(scheme.GraphBorderColor);
      SolidBrush textBrush = new SolidBrush(scheme.YAxisColor);

      if (MyHeadTime != DateTime.MinValue)
      {
        // For example, a 10-second span on a 200-pixel graph gives 20 pixels per second, so a tick
        // 2.5 seconds before the head sits 50 pixels below the top.
        var pixelsPerSecond = graphRect.Height / MyTimeSpan.TotalSeconds;

        DateTime time = DateTime.MinValue;

        float y;
        string label;
        int i = 0;

        float minutesPerTick;
        TimeSpan increment;
        SizeF labelSize;

        // Spans up to two minutes get a tick every 15 seconds, starting from the head rounded down
        // to a 15-second boundary: 12:00:37.400 becomes 12:00:30.
        if (MyTimeSpan.TotalMinutes <= 2)
        {
          minutesPerTick = .25f;
          time = MyHeadTime.Subtract(
            TimeSpan.FromSeconds((MyHeadTime.Second % (minutesPerTick * 60)) + (MyHeadTime.Millisecond / 1000f)));
        }
        else if (MyTimeSpan.TotalMinutes <= 5)
        {
          minutesPerTick = 1;
        }
        else if (MyTimeSpan.TotalMinutes <= 15)
        {
          minutesPerTick = 2;
        }
        else if (MyTimeSpan.TotalMinutes < 30)
        {
          minutesPerTick = 5;
        }
        else if (MyTimeSpan.TotalMinutes < 60)
        {
          minutesPerTick = 10;
        }
        else if (MyTimeSpan.TotalMinutes < 120)
        {
          minutesPerTick = 20;
        }
        else if (MyTimeSpan.TotalMinutes < 240)
        {
          minutesPerTick = 30;
        }
        else
        {
          minutesPerTick = 60;
        }

        increment = TimeSpan.FromMinutes(minutesPerTick);

        // Longer spans round the head down to a multiple of minutesPerTick minutes; with 2-minute
        // ticks, 12:07:20.500 becomes 12:06:00, since (7 % 2) * 60 + 20.5 gives 80.5 seconds.
        if (time == DateTime.MinValue)
        {
          time = MyHeadTime.Subtract(
            TimeSpan.FromSeconds(
              (MyHeadTime.Minute % minutesPerTick * 60) + MyHeadTime.Second + (MyHeadTime.Millisecond / 1000f)));
        }

        // Skips drawing when the head time is within one span of DateTime.MinValue, where
        // subtracting the span would fall below the smallest DateTime and throw.
        if (MyHeadTime > (DateTime.MinValue + MyTimeSpan))
        {
          // Each pass moves back one increment; y grows with age, so older times sit lower on the
          // graph.
          while (time > (MyHeadTime - MyTimeSpan))
          {
            y = graphRect.Top + (int)(pixelsPerSecond * (MyHeadTime - time).TotalSeconds);
            label = TimeToReallyShortTimeString(time);
            labelSize = g.MeasureString(label, Font);

            // Whole-minute labels use the Y-axis color, and all other labels use the seconds
            // color.
            if (time.Second == 0)
              textBrush.Color = scheme.YAxisColor;
            else
              textBrush.Color = scheme.TimeSecondsColor;

            // Right-aligns the label 4 pixels left of the graph and centers it vertically on the
            // tick.
            g.DrawString(label, Font, textBrush, graphRect.Left - 4 - (int)labelSize.Width, y - labelSize.Height / 2);

            tickPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            tickPen.Color = scheme.GridColor;
            g.DrawLine(tickPen, graphRect.Left, y, graphRect.Right, y);

            tickPen.Color = scheme.TickColor;
            tickPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            g.DrawLine(tickPen, graphRect.Left - 3, y, graphRect.Left + 1, y);

            time -= increment;

            ++i;
          }
        }
      }
    }
    #endregion

    #region Class "Private" Methods

    /// <summary>
    /// Writes the noise floor and data ceiling amplitudes, rounded to whole numbers and followed by
    /// the same localized resource string, into whichever legend labels are set.
    /// </summary>
    private void UpdateLegend()
    {
      if (_legendMinLabel != null)
      {
        _legendMinLabel.Text = NoiseFloorAmplitude.ToString("F0") + " " + ResourceService.GetString("SpectralViewLabel3", new object[0]);
      }

      if (_legendMaxLabel != null)
      {
        _legendMaxLabel.Text = DataCeilingAmplitude.ToString("F0") + " " + ResourceService.GetString("SpectralViewLabel3", new object[0]);
      }
    }
    #endregion

    /// <summary>
    /// Recreates the grid bitmap at the control's size, skipping zero sizes, for which a Bitmap
    /// cannot be created.
    /// </summary>
    private void UpdateDimensions()
    {
      if (Width > 0 && Height > 0)
      {
        MyGridBitmap = new Bitmap(Width, Height);
      }
    }

    #region Component Stuff

    private System.ComponentModel.IContainer components;
    private ImageList legendImageList;
    /// <summary>
    /// Disposes the designer components only on explicit disposal, then lets the base class release
    /// the rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Loads the legend image list from the embedded resources and sets font scaling, the default
    /// cursor, a near-black fore color and the control name.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaterfallView));
      this.legendImageList = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // legendImageList
      // 
      this.legendImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("legendImageList.ImageStream")));
      this.legendImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.legendImageList.Images.SetKeyName(0, "gradient-bar.png");
      this.legendImageList.Images.SetKeyName(1, "DisabledPauseButton.png");
      // 
      // WaterfallView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(10)))), ((int)(((byte)(10)))));
      this.Name = "WaterfallView";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
