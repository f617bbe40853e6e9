/*
 * A WinForms control that plots time-stamped magnitude series as lines over a sliding window
 * ending at MyHeadTime and MyTimeSpan wide. Lines are kept in a SortedList keyed by identifier,
 * and each line locks its own point list whenever the list is touched. Adding a point moves the
 * shared head time forward when the point is newer, which slides every line's window at once.
 * Painting, either on screen or into a report bitmap, first sizes the plot rectangle from the
 * label text. It then draws the background, border, y-axis grid, optional minute ticks, unselected
 * lines and finally selected lines under a clip.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalnoVan.View
{
	public sealed class TimeCourseGraph : UserControl
	{
		/// <summary>
		/// One sample; being a struct, each list read or returned from GetPointsInView hands out
		/// copies, not shared instances.
		/// </summary>
		public struct TimeCoursePoint
		{
			//--------------------------------------- Public Properties ------------------------

			public Single MyMagnitude { get; set; }
			public DateTime MyTimestamp { get; set; }
		};
		/// <summary>
		/// One plotted series. It keeps a reference to its graph so that its setters and Clear can
		/// trigger a repaint and AddPoint can advance the graph's head time.
		/// </summary>
		public sealed class TimeCourseLine
		{
			// Constructor
			public TimeCourseLine(TimeCourseGraph owner, long id, Color color, bool dashed)
			{
				MyOwner = owner;
				MyIdentifier = id;
				MyColor = color;
				// Without the flag MyDashStyle keeps the enum default, DashStyle.Solid.
				if (dashed)
					MyDashStyle = DashStyle.DashDot;
			}

			//----------------------------------------- Public Methods -------------------------

			public void Clear()
			{
				// The list itself is the lock object, and AddPoint, GetPointsInView and
				// ClearLinePoints take the same lock; Refresh then repaints at once rather than
				// queuing like Invalidate.
				lock (MyPointsList)
					MyPointsList.Clear();
				MyOwner.Refresh();
			}

			/// <summary>
			/// Points are appended in call order, not sorted, and no repaint is requested here, so
			/// the caller decides when to redraw.
			/// </summary>
			public void AddPoint(Single magnitude, DateTime time)
			{
				TimeCoursePoint point = new TimeCoursePoint();
				point.MyMagnitude = magnitude;
				point.MyTimestamp = time;

				// Only newer samples move the head time, so a late, older point never pulls the
				// window back for any line.
				if (point.MyTimestamp > MyOwner.MyHeadTime)
					MyOwner.MyHeadTime = point.MyTimestamp;

				lock (MyPointsList)
					MyPointsList.Add(point);
			}


			/// <summary>
			/// Linear scan with both bounds inclusive, keeping insertion order; copying into a new
			/// list lets drawing run without holding the lock.
			/// </summary>
			public List<TimeCoursePoint> GetPointsInView(DateTime minTime, DateTime maxTime)
			{
				List<TimeCoursePoint> retVal = new List<TimeCoursePoint>();
				// iterate through the entire list looking for points within
				// the given range
				lock (MyPointsList)
				{
					foreach (TimeCoursePoint point in MyPointsList)
					{
						if (point.MyTimestamp < minTime)
							continue;

						if (point.MyTimestamp > maxTime)
							continue;

						retVal.Add(point);
					}
				}
				return retVal;
			}

			//----------------------------------------- Public Properties ----------------------

			public bool MyDrawStepStyle { get; set; } = true;

			public DashStyle MyDashStyle { get; set; }

			public List<TimeCoursePoint> MyPointsList { get; set; } = new List<TimeCoursePoint>();
			public string MyName { get; set; }
			public Color MyColor { get; set; } = Color.Green;
			/// <summary>
			/// Defaults to false, so a line added through AddLine is not drawn until shown; only a
			/// real change invalidates.
			/// </summary>
			public bool MyVisibleFlag
			{
				get { return _myVisibleFlag; }
				set
				{
					if (_myVisibleFlag != value)
					{
						_myVisibleFlag = value;
						MyOwner.Invalidate();
					}
				}
			}

			bool _myVisibleFlag;

			public bool MyStripeDashedFlag { get; set; }

			/// <summary>
			/// Selected lines are drawn in a second pass on top and with MySelectedWidth; Refresh
			/// repaints immediately.
			/// </summary>
			public bool MySelectedFlag
			{
				get { return _mySelectedFlag; }
				set
				{
					if (_mySelectedFlag != value)
					{
						_mySelectedFlag = value;
						MyOwner.Refresh();
					}
				}
			}

			bool _mySelectedFlag;

			// --------------------------------------------- Private Properties -----------------------

			private TimeCourseGraph MyOwner { get; set; }
			private long MyIdentifier { get; set; }
		}

		//----------------------------------------- Public Methods -------------------
		public TimeCourseGraph()
		{
			InitializeProperties();
			InitializeStyles();
		}


		//------------------------------------------- Public Properties ---------------------
		public DateTime MyHeadTime { get; set; }

		public TimeSpan MyTimeSpan
		{
			get { return _myTimeSpan; }
			set
			{
				_myTimeSpan = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Default window is ten seconds wide.
		/// </summary>
		TimeSpan _myTimeSpan = TimeSpan.FromSeconds(10);
		[Category("Appearance")]
		[Description("Width of the drawn lines")]
		public uint MyLineWidth { get; set; }

		[Category("Appearance")]
		[Description("Width of the drawn lines when they have been selected")]
		public uint MySelectedWidth { get; set; }

		/// <summary>
		/// Max and min set the vertical scale as pixels per unit, height / (max - min); their
		/// setters do not repaint.
		/// </summary>
		[Description("maximum magnitude of the graph data")]
		public Single MyMaxMagnitude { get; set; }

		[Description("minimum magnitude of the graph data")]
		public Single MyMinMagnitude { get; set; }

		[Description("label to indentify y-axis units")]
		public string MyUnitLabel
		{
			get { return _myUnitLabel; }
			set
			{
				_myUnitLabel = value;
				Invalidate();
			}
		}

		string _myUnitLabel;
		/// <summary>
		/// Hides the base property only to add an Invalidate after the change.
		/// </summary>
		[Description("Margin"), Category("Layout")]
		public new Padding Margin
		{
			get
			{
				return base.Margin;
			}
			set
			{
				base.Margin = value;
				Invalidate();
			}
		}

		public bool MyHighQualityFlag
		{
			get { return _myHighQualityFlag; }
			set
			{
				if (value != _myHighQualityFlag)
				{
					_myHighQualityFlag = value;
					Invalidate();
				}
			}
		}

		bool _myHighQualityFlag = true;

		public bool MyShowLabelsFlag
		{
			get { return _myShowLabelsFlag; }
			set
			{
				if(_myShowLabelsFlag != value)
				{
					_myShowLabelsFlag = value;
					Invalidate();
				}
			}
		}

		bool _myShowLabelsFlag;

		public bool MyShowMinuteLinesFlag
		{
			get { return _myShowMinuteLinesFlag; }
			set
			{
				if(_myShowMinuteLinesFlag != value)
				{
					_myShowMinuteLinesFlag = value;
					Invalidate();
				}
			}
		}

		bool _myShowMinuteLinesFlag;


		private IContainer MyComponents { get; set; }

		readonly SortedList<long, TimeCourseLine> _lines = new SortedList<long, TimeCourseLine>();
		/// <summary>
		/// Returns null for an unknown key instead of throwing; the catch covers a line removed
		/// between ContainsKey and the lookup.
		/// </summary>
		public TimeCourseLine this[long key]
		{
			get
			{
				TimeCourseLine line = null;
				if(_lines.ContainsKey(key))
				{
					// Using Try/Catch so that this is thread safe.
					try
					{
						line = _lines[key];
					}
					catch(KeyNotFoundException)
					{
						// Line was removed during the check
					}
				}
				return line;
			}
		}
		/// <summary>
		/// Exposes the live collection, so changes made through it bypass AddLine's duplicate
		/// check.
		/// </summary>
		public SortedList<long, TimeCourseLine> Lines { get { return _lines; } }


		//----------------------------------- Protected Methods ----------------------

		protected override void OnPaint(PaintEventArgs e)
		{
			// On screen the control's size and the shared display scheme are used; GetReportImage
			// passes its own.
			Rectangle graphRect = CalculateGraphRect(e.Graphics, this.Width, this.Height);
			Draw(e.Graphics, graphRect, ColorSchemes.Instance.MyDisplayScheme);
		}

		//--------------------------------------- Private Methods --------------------------
		private void InitializeProperties()
		{
			MyComponents = new Container();
		}

		private void InitializeStyles()
		{
			// Double buffering avoids flicker, and ResizeRedraw makes a resize repaint the whole
			// control rather than only the exposed strip.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.DoubleBuffered = true;
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (MyComponents != null))
			{
				MyComponents.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The unit label is drawn rotated, so its text height becomes horizontal width here. With
		/// zero padding, a 13 px label height and 20 px for the wider number: left = 0 + 13 + 4 +
		/// 20 + 4 = 41. The bottom reserves one line of time text, measured on the current time as
		/// a sample.
		/// </summary>
		private System.Drawing.Rectangle CalculateGraphRect(Graphics g, int width, int height)
		{
			// calculate coordinates for the graph input data
			float left = Padding.Left +
				(int)g.MeasureString(MyUnitLabel, this.Font).Height +
				4 +
				Math.Max(g.MeasureString(MyMaxMagnitude.ToString(), this.Font).Width,
				g.MeasureString(MyMinMagnitude.ToString(), this.Font).Width) +
				4;
			float bottom = Padding.Bottom + 4 + g.MeasureString(DateTime.Now.ToShortTimeString(), this.Font).Height;
			return new Rectangle((int)left, Padding.Top, width - (int)left - Padding.Right, height - Padding.Top - (int)bottom);
		}

		private void Draw(Graphics g, Rectangle graphRect, ColorScheme scheme)
		{
			// setting the smoothing mode after every discreet shape draw uses too much cpu
			// so we think about and finnagle the end result
			SmoothingMode oldMode = g.SmoothingMode;
			// Smoothing is set once for the whole paint and restored at the end.
			g.SmoothingMode = MyHighQualityFlag ? SmoothingMode.HighQuality : SmoothingMode.None;

			DrawBackground(ref g, graphRect, scheme);

			// draw graph border
			using (Pen graphBorderPen = new Pen(scheme.GraphBorderColor))
				g.DrawRectangle(graphBorderPen, graphRect);

			DrawYAxis(ref g, graphRect, scheme);

			if (MyShowMinuteLinesFlag)
				DrawXAxis(ref g, graphRect, scheme);

			// clip the background to the graph
			if (graphRect != Rectangle.Empty)
				g.SetClip(graphRect, System.Drawing.Drawing2D.CombineMode.Replace);

			// draw the unselected lines
			DrawLines(ref g, graphRect, false);
			// draw the selected lines on top of the others
			DrawLines(ref g, graphRect, true);
			// Clearing the clip before returning matters because GetReportImage and OnPaint pass
			// in their own Graphics.
			g.ResetClip();

			g.SmoothingMode = oldMode;
		}

		private void DrawBackground(ref Graphics g, Rectangle graphRect, ColorScheme scheme)
		{
			using (SolidBrush background = new SolidBrush(scheme.GraphBackColor))
			{
				// The whole surface gets the outer back color, then the plot area is painted over
				// it.
				g.Clear(scheme.BackColor);
				g.FillRectangle(background, graphRect);
			}
		}

		private void DrawYAxis(ref Graphics g, Rectangle graphRect, ColorScheme scheme)
		{
			Pen axisTickPen = new Pen(scheme.GridColor);
			SolidBrush axisTextBrush = new SolidBrush(scheme.YAxisColor);

			float x, y;
			x = Padding.Left;
			// After the 270° turn the string runs upward from p, so starting half the text width
			// below the centre centres the label vertically.
			y = graphRect.Height / 2f + g.MeasureString(MyUnitLabel, this.Font).Width / 2 + Padding.Top;
			PointF p = new PointF(x, y);

			// draw y-axis label
			Matrix myMatrix = new Matrix();
			myMatrix.RotateAt(270f, p);
			g.Transform = myMatrix;
			g.DrawString(MyUnitLabel, this.Font, axisTextBrush, x, y);
			// A further 90° about the same point completes a full turn, so the tick labels below
			// draw upright.
			myMatrix.RotateAt(90f, p);
			g.Transform = myMatrix;

			// determine number of ticks
			int step = 20;
			// Tick step is chosen from pixels per unit; for example 300 px over 0..100 gives ratio
			// 3, which is not above 3 but is above 1.5, so step 10.
			float ratio = (graphRect.Height / (MyMaxMagnitude - MyMinMagnitude));
			if (ratio > 3)
				step = 5;
			else if (ratio > 1.5)
				step = 10;

			// draw each tick and the accompanying line
			float topMagnitude = MyMaxMagnitude - (step / 3f);
			for (int i = (int)(MyMinMagnitude + Math.Abs(MyMaxMagnitude % step)); i < topMagnitude; i += step)
			{
				x = graphRect.Left - 4 - g.MeasureString(i.ToString(), this.Font).Width; // distance from graph minus the width of our widest strings
				y = graphRect.Bottom - (i - MyMinMagnitude) * ratio;
				// The label is raised a fixed 7 px relative to its grid line.
				g.DrawString(i.ToString(), this.Font, axisTextBrush, x, y - 7);
				// One pen is reused: a dotted grid line across the plot, then a 3 px solid tick
				// just left of the border.
				axisTickPen.Color = scheme.GridColor;
				axisTickPen.DashStyle = DashStyle.Dot;
				g.DrawLine(axisTickPen, graphRect.Left, y, graphRect.Right, y);
				axisTickPen.Color = scheme.TickColor;
				axisTickPen.DashStyle = DashStyle.Solid;
				g.DrawLine(axisTickPen, graphRect.Left - 3, y, graphRect.Left, y);
			}
			axisTickPen.Dispose();
			axisTextBrush.Dispose();
			myMatrix.Dispose();
		}

		private void DrawXAxis(ref Graphics g, Rectangle graphRect, ColorScheme scheme)
		{
			Pen axisTickPen = new Pen(scheme.TickColor);
			SolidBrush axisTextBrush = new SolidBrush(scheme.XAxisColor);
			// the time displayed on the x-axis of the graph
			string axisText;
			SizeF textSize;
			// rounded minute the graph starts at, used to draw the correct ticks
			DateTime graphStart;
			// value the graph increments by
			float dtick;
			// Tick spacing grows with the window: up to 10 minutes gives 1, up to 50 gives 5, up
			// to 100 gives 10, beyond that 30. graphStart rounds only the minute field down to
			// that multiple and keeps the seconds.
			if (MyTimeSpan.TotalMinutes <= 10)
			{
				dtick = 1;
				graphStart = MyHeadTime;
			}
			else if (MyTimeSpan.TotalMinutes <= 50)
			{
				dtick = 5;
				graphStart = MyHeadTime.AddMinutes(-(MyHeadTime.Minute % 5));
			}
			else if (MyTimeSpan.TotalMinutes <= 100)
			{
				dtick = 10;
				graphStart = MyHeadTime.AddMinutes(-(MyHeadTime.Minute % 10));
			}
			else
			{
				dtick = 30;
				graphStart = MyHeadTime.AddMinutes(-(MyHeadTime.Minute % 30));
			}
			// width of the graph divided by the number of x-size ticks
			float tickSize = (graphRect.Width / (float)MyTimeSpan.TotalMinutes) * dtick;
			// location in the graph of the first tick
			float xRenderStart = graphRect.Left + (60 - (((((MyHeadTime - graphStart).Minutes * 60) + (MyHeadTime - MyTimeSpan).Second)) / dtick)) * tickSize / 60;
			// bottom of the graph
			float yRenderStart = graphRect.Bottom;
			// the number of px away from the renderstart that a tick is drawn
			for (int i = 0; i < (int)((MyTimeSpan.TotalMinutes + 1) / dtick); i++)
			{
				int x = (int)(xRenderStart + (i * tickSize));

				// Ticks within 10 px of either border are skipped so their labels stay inside the
				// plot width.
				if (x > (graphRect.Left + 10) && x < (graphRect.Right - 10))
				{
					g.DrawLine(axisTickPen, x, yRenderStart, x, yRenderStart + 3);
					// Left-edge time plus (i + 1) intervals; in the example 12:00:20 + 1 minute
					// shows as the minute of the 40 px tick.
					axisText = (graphStart - MyTimeSpan).AddMinutes((i + 1) * dtick).ToShortTimeString();

					// time is listed in shorttime format 00:00 AM/PM, TimeSpan of 12:30 is "12:30 AM" with a seperate space
					// character around "AM" or "PM"
					axisText = axisText.Replace("”", "");
					axisText = axisText.Replace("“", "");
					axisText = axisText.Trim();

					textSize = g.MeasureString(axisText, this.Font);
					g.DrawString(axisText, this.Font, axisTextBrush, x - (textSize.Width / 2), yRenderStart + 4);
				}
			}
			axisTickPen.Dispose();
			axisTextBrush.Dispose();
		}

		private void DrawLines(ref Graphics g, Rectangle graphRect, bool drawSelected)
		{
			Pen linePen = new Pen(Color.White);
			// Same vertical scale as the y-axis, so lines match the grid; xRatio is pixels per
			// second.
			float ratio = (graphRect.Height / (MyMaxMagnitude - MyMinMagnitude));
			// pixels/second
			float xRatio = graphRect.Width / (float)MyTimeSpan.TotalSeconds;
			// Keys are ascending, so within a pass a higher identifier paints over a lower one.
			for (int i = 0; i < _lines.Count; i++)
			{
				long id = _lines.Keys[i];
				TimeCourseLine line = _lines[id];
				// Each call draws only lines whose selection state matches this pass.
				if (line == null || !line.MyVisibleFlag || line.MySelectedFlag != drawSelected)
					continue;

				linePen.Color = line.MyColor;
				uint lineWidth = line.MySelectedFlag ? MySelectedWidth : MyLineWidth;
				linePen.Width = lineWidth;
				linePen.DashStyle = line.MyDashStyle;

				// Magnitude coordinates
				Single x = 0;
				Single y = 0;
				Single lastX = 0;
				Single lastY = 0;
				// get the points within the displayed range
				List<TimeCoursePoint> points = line.GetPointsInView(MyHeadTime - MyTimeSpan, MyHeadTime);
				for (int j = 0; j < points.Count; j++)
				{
					// For example, with 500 px over 10 s, a point 4 s after the left edge lands
					// 200 px in; with range 0..100 over 300 px, a magnitude of 25 sits 75 px above
					// the bottom.
					TimeSpan time = points[j].MyTimestamp - (MyHeadTime - MyTimeSpan);
					x = graphRect.Left + (Single)time.TotalSeconds * xRatio;
					y = graphRect.Bottom - (points[j].MyMagnitude - MyMinMagnitude) * ratio;

					// line is continuous, draw to the previous point
					if (lastY > 0 && lastX < x)
					{
						// Step style draws a 1 px dotted riser at the previous x, then a
						// horizontal run at the new value back to the previous sample time.
						if (line.MyDrawStepStyle)
						{
							linePen.DashStyle = DashStyle.Dot;
							linePen.Width = 1;
							g.DrawLine(linePen, lastX, lastY, lastX, y);

							// The pen is restored for the next segment.
							linePen.DashStyle = line.MyDashStyle;
							linePen.Width = lineWidth;
							g.DrawLine(linePen, lastX, y, x, y);
						}
						else
						{
							g.DrawLine(linePen, lastX, lastY, x, y);
						}
					}
					lastX = x;
					lastY = y;
				}
			}
			linePen.Dispose();
			return;
		}

		/// <summary>
		/// A duplicate identifier returns false and leaves the existing line untouched. A new line
		/// starts hidden and nothing is repainted.
		/// </summary>
		public bool AddLine(long identifier, Color color, bool dashed, string name)
		{
			bool retVal = false;
			if (!_lines.ContainsKey(identifier))
			{
				TimeCourseLine line = new TimeCourseLine(this, identifier, color, dashed);
				line.MyName = name;
				_lines.Add(identifier, line);
				retVal = true;
			}
			return retVal;
		}

		public void Clear()
		{
			ClearLines();
		}
		public void ClearLines()
		{
			// All lines and their points are dropped, and the following Invalidate queues a
			// repaint.
			_lines?.Clear();
			Invalidate();
		}

		/// <summary>
		/// Returns false when the identifier is absent; no repaint is requested.
		/// </summary>
		public bool RemoveLine(long identifier)
		{
			return _lines.Remove(identifier);
		}

		/// <summary>
		/// Renders off screen at any size with the given scheme; the caller owns the returned
		/// bitmap.
		/// </summary>
		public Image GetReportImage(ColorScheme scheme, int width, int height)
		{
			Bitmap retVal = new Bitmap(width, height);
			Graphics graphics = Graphics.FromImage(retVal);
			graphics.Clear(scheme.BackColor);
			Rectangle graphRect = CalculateGraphRect(graphics, width, height);
			Draw(graphics, graphRect, scheme);
			return retVal;
		}

		/// <summary>
		/// Keeps every line and its settings and leaves MyHeadTime unchanged, so only the samples
		/// go.
		/// </summary>
		public void ClearLinePoints()
		{
			foreach (KeyValuePair<long, TimeCourseLine> pair in _lines)
			{
				// Each list is cleared under its lock, as every other access takes it, but without
				// a repaint.
				lock (pair.Value.MyPointsList)
					pair.Value.MyPointsList.Clear();
			}
		}
	};
}
