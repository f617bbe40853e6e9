using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

using RalnoVan.Model;
using RalnoVan.Controller;

namespace RalnoVan.View
{
  public sealed partial class PlayTrackBar : UserControl
  {
    #region Member Variables

    private Color _highlightColor = Color.Red;
    private Color _highlightAccentColor = Color.Pink;
    private bool _isMouseDown = false;

    private Rectangle _workingRect = Rectangle.Empty;
    private Size _fitSize = Size.Empty;

    [Category("Behavior")]
    [Description("cause the track bar to adjust its height or witdth if the trackbar is being automatically sized")]
    [DefaultValue(true)]
    private bool _autoSize = true;

    [Category("Appearance")]
    [Description("Gets or sets the height of track line.")]
    [DefaultValue(3)]
    private int _trackLineHeight = 3;

    [Category("Appearance")]
    [Description("Gets or sets the thickness of track line.")]
    [DefaultValue(1)]
    private int _trackLineThickness = 1;

    [Category("Appearance")]
    [Description("Gets or sets the tracker's size.")]
    private Size _trackerSize = new Size(10, 16);

    [Category("Appearance")]
    [Description("Gets or set tracker's color.")]
    private Color _trackerColor = Color.FromArgb(24, 130, 198);

    [Category("Appearance")]
    [Description("Gets or sets the color of the track line.")]
    private Color _trackLineColor = Color.FromArgb(90, 93, 90);

    [Category("Appearance")]
    [Description("Gets or sets the color of the track line.")]
    private Color _trackLineAccentColor = Color.White;
    #endregion
    // ctor
    public PlayTrackBar()
    {
      MouseDown += new MouseEventHandler(PlayTrackBar_MouseDown);
      MouseUp += new MouseEventHandler(PlayTrackBar_MouseUp);
      MouseMove += new MouseEventHandler(PlayTrackBar_MouseMove);
      MouseEnter += new EventHandler(PlayTrackBar_MouseEnter);
      MouseLeave += new EventHandler(PlayTrackBar_MouseLeave);
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

      // FitSize must be computed before Height is set, and this runs before InitializeComponent,
      // which can then overwrite the size.
      AdjustFitSize();
      Height = FitSize.Height;

      InitializeComponent();
    }

    // helper properties 
    /// <summary>
    /// returns true if the mouse is down over the track bar. from mouse down to mouse up.
    /// </summary>
    private bool IsMouseDown
    {
      get { return _isMouseDown; }
      set { _isMouseDown = value; }
    }

    /// <summary>
    /// determine if the control is being designed in visual studio
    /// </summary>
    private bool IsDesignerHosted
    {
      get { return IsControlDesignerHosted(this); }
    }

    /// <summary>
    /// recursively checks all the parents of the input control to see if the control
    /// or one of its parents has a site and is in DesignMode.
    /// </summary>
    /// <param name="ctrl"></param>
    /// <returns>true when the control or one of its parents has a site in design mode</returns>
    public bool IsControlDesignerHosted(Control ctrl)
    {
      if (ctrl != null)
      {
        if (ctrl.Site != null)
        {
          if (ctrl.Site.DesignMode)
          {
            return true;
          }
          if (IsControlDesignerHosted(ctrl.Parent))
          {
            return true;
          }
          return false;
        }
        if (IsControlDesignerHosted(ctrl.Parent))
        {
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Gets or sets the highlight color when mouse covers the track bar.
    /// </summary>
    public Color HighlightColor
    {
      get { return _highlightColor; }
      set { _highlightColor = value; }
    }

    public Color HighlightAccentColor
    {
      get { return _highlightAccentColor; }
      set
      {
        _highlightAccentColor = value;
      }
    }
    #region Autosize

    // Set up the height and width of track bar according to auto size value.
    // calculates and sets the "working rectangle" and "fit size"
    // working rectangle: (areas of client rectangle remaining after padding)
    // fit size: the minimum size for an autosized control (sized by the text)
    private Rectangle WorkingRect
    {
      get { return _workingRect; }
      set { _workingRect = value; }
    }

    private Size FitSize
    {
      get { return _fitSize; }
      set { _fitSize = value; }
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Gets or sets AutoSize of track bar.
    /// </summary>
    public new bool AutoSize
    {
      get { return _autoSize; }
      set
      {
        if (_autoSize != value)
        {
          _autoSize = value;
          if (_autoSize)
          {
            AdjustFitSize();
            Size = FitSize;
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets TrackLineHeight of track bar.
    /// </summary>
    public int TrackLineHeight
    {
      get { return _trackLineHeight; }
      set
      {
        if (_trackLineHeight != value)
        {
          _trackLineHeight = value;

          // Clamped to the range from 1 to the tracker height.
          if (_trackLineHeight < 1)
          {
            _trackLineHeight = 1;
          }
          // The tracker height is not re-checked when TrackerSize shrinks later.
          if (_trackLineHeight > _trackerSize.Height)
          {
            _trackLineHeight = _trackerSize.Height;
          }

          this.Invalidate();
        }
      }
    }
    /// <summary>
    /// Gets or sets TrackLineThickness of track bar.
    /// </summary>
    public int TrackLineThickness
    {
      get { return _trackLineThickness; }
      set
      {
        if (_trackLineThickness != value)
        {
          _trackLineThickness = value;

          if (_trackLineThickness < 1)
          {
            _trackLineThickness = 1;
          }
          if (_trackLineThickness > _trackerSize.Height)
          {
            _trackLineThickness = _trackerSize.Height;
          }

          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Gets or sets TrackerSize of track bar.
    /// </summary>
    public Size TrackerSize
    {
      get { return _trackerSize; }
      set
      {
        if (_trackerSize != value)
        {
          _trackerSize = value;
          // Invalidates the track size of track bar.
          if (AutoSize)
          {
            AdjustFitSize();
            Size = FitSize;
          }
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Gets or sets the tracker color of track bar.
    /// </summary>
    public Color TrackerColor
    {
      get { return _trackerColor; }
      set
      {
        if (_trackerColor != value)
        {
          _trackerColor = value;
          this.Invalidate();
        }
      }
    }

    // Gets or sets the track line color of track bar.
    public Color TrackLineColor
    {
      get { return _trackLineColor; }
      set
      {
        if (value != _trackLineColor)
        {
          _trackLineColor = value;
          this.Invalidate();
        }
      }
    }
    // Gets or sets the track line accent color of track bar.
    public Color TrackLineAccentColor
    {
      get { return _trackLineAccentColor; }
      set
      {
        if (value != _trackLineAccentColor)
        {
          _trackLineAccentColor = value;
          Invalidate();
        }
      }
    }
    #endregion

    // clean up the mouse events (in case we're in the middle of the dragging the tracker around) 
    public new void Dispose()
    {
      MouseDown -= PlayTrackBar_MouseDown;
      MouseUp -= PlayTrackBar_MouseUp;
      MouseMove -= PlayTrackBar_MouseMove;
      MouseEnter -= PlayTrackBar_MouseEnter;
      MouseLeave -= PlayTrackBar_MouseLeave;

      base.Dispose();
    }

    #region Event

    // Mouse Enter event handler.
    private void PlayTrackBar_MouseEnter(object sender, EventArgs e)
    {
      // Entering or leaving the bar resets the pressed state, so a drag that leaves the control is
      // dropped.
      IsMouseDown = false;
    }

    // Mouse Leage event handler.
    private void PlayTrackBar_MouseLeave(object sender, EventArgs e)
    {
      IsMouseDown = false;
    }

    // Mouse move event handler.
    private void PlayTrackBar_MouseMove(object sender, MouseEventArgs e)
    {
    }

    // Mouse up event handler.
    private void PlayTrackBar_MouseUp(object sender, MouseEventArgs e)
    {
      IsMouseDown = false;
      // Playback only moves on release, and it moves even when the press began outside the bar,
      // because IsMouseDown is not checked here.
      DataPlayer.Instance.MoveHead(TimeFromPosition(e.X));
    }

    private void PlayTrackBar_MouseDown(object sender, MouseEventArgs e)
    {
      IsMouseDown = true;
    }


    private DateTime TimeFromPosition(float xPosition)
    {
      // Maps an x offset linearly onto the recorded span from the collection's tail time to its
      // head time. Example: a 400 px working width, x = 100 and a 60 s recorded span give a result
      // 15 s after the tail time. The x offset is taken from WorkingRect.Left and kept inside the
      // bar, so a release past either edge maps to the tail or head time.
      xPosition = Math.Max(0, Math.Min(xPosition - WorkingRect.Left, WorkingRect.Width));
      TimeSpan positionTime = TimeSpan.FromTicks((long)(xPosition * (IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks) / WorkingRect.Width));
      return (IncomingSweepCollection.Instance.MyTailTime + positionTime);
    }

    protected override void OnCreateControl()
    {
      //
      //  Do not add any logic here - it will only cause the screen to flicker.
      //
    }

    // Handle lost focus event.
    protected override void OnLostFocus(EventArgs e)
    {
      this.Invalidate();
      base.OnLostFocus(e);
    }

    // Handle got focus event.
    protected override void OnGotFocus(EventArgs e)
    {
      this.Invalidate();
      base.OnGotFocus(e);
    }

    // Handle click event.
    protected override void OnClick(EventArgs e)
    {
      bool focusResult = this.Focus();
      this.Invalidate();
      base.OnClick(e);
    }

    // Handle size changed event.
    protected override void OnSizeChanged(EventArgs e)
    {
      // Setting Height here raises OnSizeChanged again, but on that second call FitSize no longer
      // changes Height, so the repeat stops there.
      base.OnSizeChanged(e);
      if (AutoSize)
      {
        AdjustFitSize();

        Height = FitSize.Height;
      }

      this.Invalidate();
    }

    private float CalculateHeadPosition()
    {
      float headTime = WorkingRect.Left;

      // Live data is only read at run time and once a collection exists, which keeps the designer
      // from touching the player singletons.
      if (!IsDesignerHosted && IncomingCollectionInformation.IsOneInitialized() && DataPlayer.Instance.MyDataWindow.MyDataCount > 0)
      {
        // Ticks are held as float here, so very long spans lose precision, though that is fine at
        // pixel scale.
        float countedTicksUntilHead = DataPlayer.Instance.MyDataWindow.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks;
        float countedTicksUntilNewestDatapoint = IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks;

        // When either span is zero or negative, the marker stays at WorkingRect.Left, and an empty
        // recording never divides by zero.
        if (countedTicksUntilHead > 0 && countedTicksUntilNewestDatapoint > 0)
        {
          //coords are relative to this control - not the client area
          headTime = WorkingRect.Left + countedTicksUntilHead / countedTicksUntilNewestDatapoint * WorkingRect.Width;
        }
      }
      return headTime;
    }

    private float CalculateTailPosition()
    {
      float tailTime = WorkingRect.Left;

      if (!IsDesignerHosted && IncomingCollectionInformation.IsOneInitialized() && DataPlayer.Instance.MyDataWindow.MyDataCount > 0)
      {
        // The left edge of the viewed span is the window's head time minus the window length.
        var effectiveTailTime = DataPlayer.Instance.MyDataWindow.MyHeadTime - DataPlayer.Instance.MyDataWindow.MyTimeSpan;
        float countedTicksUntilTail = effectiveTailTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks;
        float countedTicksUntilNewestDatapoint = IncomingSweepCollection.Instance.MyHeadTime.Ticks - IncomingSweepCollection.Instance.MyTailTime.Ticks;

        // A view span that starts before the recorded tail is pinned to the left edge.
        if (countedTicksUntilTail > 0 && countedTicksUntilNewestDatapoint > 0)
        {
          //coords are relative to this control - not the client area
          tailTime = WorkingRect.Left + countedTicksUntilTail / countedTicksUntilNewestDatapoint * WorkingRect.Width;
        }
      }
      return tailTime;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      //clear the entire control.
      Brush backgroundBrush = new SolidBrush(BackColor);
      e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
      backgroundBrush.Dispose();
      DrawTrackLine(e.Graphics);
      //do head and tail head stuff...

      //plots where the head and tail should be depending on the scale of the past
      float headPosition = CalculateHeadPosition();
      float tailPosition = CalculateTailPosition();

      // The order here sets the drawing order: the tail mark first, then the span highlight over
      // the track, and the head marker last so it sits on top.
      DrawTailTracker(e.Graphics, tailPosition);
      DrawViewSpanHighlight(e.Graphics, headPosition, tailPosition);
      DrawHeadTracker(e.Graphics, headPosition);
    }

    // Draw track line.
    private void DrawTrackLine(Graphics g)
    {
      using (Pen linePen = new Pen(TrackLineColor))
      {
        // The line is vertically centred in the working rectangle. Example: a height of 16 and a
        // line height of 3 give an offset of 6.5.
        float lineTop = WorkingRect.Top + (WorkingRect.Height - TrackLineHeight) / 2F;
        // End points of track line.
        g.DrawLine(linePen, WorkingRect.Left, lineTop, WorkingRect.Left, lineTop + TrackLineHeight);
        g.DrawLine(linePen, WorkingRect.Right - 1, lineTop, WorkingRect.Right - 1, lineTop + TrackLineHeight);

        linePen.Color = TrackLineAccentColor;
        g.DrawLine(linePen, WorkingRect.Left + 1, lineTop, WorkingRect.Left + 1, lineTop + TrackLineHeight);
        g.DrawLine(linePen, WorkingRect.Right, lineTop, WorkingRect.Right, lineTop + TrackLineHeight);

        lineTop = WorkingRect.Top + WorkingRect.Height / 2F;
        linePen.Color = TrackLineColor;
        linePen.Width = TrackLineThickness;
        g.DrawLine(linePen, WorkingRect.Left + 1, lineTop, WorkingRect.Right - 1, lineTop);

        // The accent line sits just below the thick line. A thickness of 1 moves it down by 1 px.
        lineTop += (TrackLineThickness + 1) / 2F;
        linePen.Color = TrackLineAccentColor;
        linePen.Width = 1;
        g.DrawLine(linePen, WorkingRect.Left + 1, lineTop, WorkingRect.Right - 2, lineTop);

      }
    }


    // Draw the area that specifies the time view
    private void DrawViewSpanHighlight(Graphics g, float headPos, float tailPos)
    {
      using (Pen tPen = new Pen(HighlightColor) { Width = TrackLineThickness })
      {
        float lineTop = WorkingRect.Top + WorkingRect.Height / 2F;
        g.DrawLine(tPen, tailPos, lineTop, headPos, lineTop);
        tPen.Color = HighlightAccentColor;
        tPen.Width = 1;
        lineTop += (TrackLineThickness + 1) / 2F;
        g.DrawLine(tPen, tailPos + 1, lineTop, headPos, lineTop);
      }
    }


    // Draw tracker
    private void DrawTailTracker(Graphics g, float position)
    {
      float lineTop = WorkingRect.Top + (WorkingRect.Height - TrackLineHeight) / 2F;
      var highlightPen = new Pen(HighlightColor);
      g.DrawLine(highlightPen, position, lineTop, position, lineTop + TrackLineHeight);
      highlightPen.Color = HighlightAccentColor;
      g.DrawLine(highlightPen, position + 1, lineTop, position + 1, lineTop + TrackLineHeight);
      highlightPen.Dispose();
    }

    // Draw head tracker.
    private void DrawHeadTracker(Graphics g, float position)
    {
      // The marker is centred on the head position. Example: a width of 10 at a position of 100.4
      // gives a left edge of 95 and a right edge of 105.
      int tLeft = (int)(position - _trackerSize.Width / 2F);
      int tRight = tLeft + _trackerSize.Width;
      int tCenter = (tLeft + tRight) / 2;

      int tTop = (int)(WorkingRect.Top + ((WorkingRect.Height - TrackerSize.Height) / 2F));
      int tBottom = tTop + TrackerSize.Height;
      // The last 5 px form the pointed tip, so a tracker shorter than 5 px gives an inverted
      // shape.
      int tBottomBreak = tBottom - 5;

      // for the tracker path
      LinearGradientBrush backgroundBrush = new LinearGradientBrush(new Point(tLeft, tTop), new Point(tLeft, tBottom), TrackerColor, Color.DimGray);
      Pen forePen = new Pen(Color.FromArgb(100, Color.White));

      // Draw tracker path of track bar using GraphicsPath.
      Point[] points = new Point[5];
      byte[] types = new byte[5];
      for (int i = 0; i < 5; i++)
        types[i] = (byte)PathPointType.Line;
      points[0] = new Point(tLeft, tTop);//表示设定起点。   
      points[1] = new Point(tRight, tTop);
      points[2] = new Point(tRight, tBottomBreak);
      points[3] = new Point(tCenter, tBottom);
      points[4] = new Point(tLeft, tBottomBreak);

      try
      {
        using (GraphicsPath tPath = new GraphicsPath(points, types))
          g.FillPath(backgroundBrush, tPath);
        g.DrawLine(forePen, points[0].X, points[0].Y, points[1].X - 2, points[0].Y);
        g.DrawLine(forePen, points[0], points[4]);

        forePen.Color = Color.FromArgb(100, Color.Black);
        g.DrawLine(forePen, points[1].X - 1, points[1].Y + 1, points[1].X - 1, points[2].Y);
        g.DrawLine(forePen, points[1].X - 1, points[2].Y + 1, points[3].X, points[3].Y - 1);
      }
      catch (OverflowException) { } //temp coverage

      forePen.Dispose();

      backgroundBrush.Dispose();
    }

    // Adjust FitSize based on autosized state.
    private void AdjustFitSize()
    {
      Graphics g = this.CreateGraphics();
      // The working height is the larger of the track line and the tracker, so the marker is never
      // clipped vertically.
      int tH = Math.Max(TrackLineHeight, TrackerSize.Height);
      // The working width follows the current Width minus horizontal padding, so it is refreshed
      // on every resize through OnSizeChanged.
      WorkingRect = new Rectangle(new Point(ClientRectangle.Left + Padding.Left, ClientRectangle.Top + Padding.Top),
      new Size(Width - (Padding.Left + Padding.Right), tH));
      Size tFitSize = new Size(Padding.Left + WorkingRect.Width + Padding.Right, Padding.Top + WorkingRect.Height + Padding.Bottom);
      g.Dispose();
      FitSize = tFitSize;
    }


    #endregion
  }


}
