using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVan.View
{
	/// <summary>
	/// Displays a DataGridViewCell made up of green (good), yellow (fair) and red (poor) 
	/// sections (respective to known signal strength history of target) in the form of a 
	/// connected series of lines. Dynamically resizes to available display area in 
	/// DataGridView.
	/// </summary>
	public sealed class SparkLineCell : DataGridViewTextBoxCell
	{
		#region Fields

		private const int LowSignal = -80, HighSignal = -65; // Signal strength break points (DB)
		private const int LeftPadding = 4, RightPadding = 28; // Prevent line from drawing under cell button

		#endregion

		#region Properties

		#endregion

		#region Events

		#endregion

		#region Constructors

		public SparkLineCell()
		{
		}

		#endregion

		#region Methods

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
								   DataGridViewElementStates cellState, object value, object formattedValue,
								   string errorText, DataGridViewCellStyle cellStyle,
								   DataGridViewAdvancedBorderStyle advancedBorderStyle,
								   DataGridViewPaintParts paintParts)
		{
		    // Negative row indexes are the header row, which keeps the default look.
		    if (rowIndex < 0)
		    {
		        base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
		                   cellStyle, advancedBorderStyle, paintParts);
		        return;
		    }

		    if (value is int[])
		    {
		        // With no "EthernetTxBssidColumn" in the grid, the green and red colours below are
		        // swapped.
		        var isNico = !DataGridView.Columns.Contains("EthernetTxBssidColumn");
				var settings = (int[])value;

				// Draws the newest value as the cell text first; the line is drawn on top of that
				// text.
				if (settings.Length > 0)
                    base.Paint(graphics, clipBounds, cellBounds,
								   rowIndex, cellState, settings[settings.Length - 1], settings[settings.Length - 1].ToString(), errorText,
								   cellStyle, advancedBorderStyle, DataGridViewPaintParts.All);

				using (var pen = new Pen(Color.Red))
				{
					float rightX = cellBounds.X + cellBounds.Width - RightPadding;
					// Each segment is one twentieth of the drawable width, so more than twenty
					// values run past the left padding.
					var scale = (cellBounds.Width - LeftPadding - RightPadding) / 20f;
					for (int n = settings.Length - 1; n >= 0; n--)
					{
						// Walks from the newest value at the right towards the left; the newest
						// takes the first segment, ending one scale from the right edge.
						var leftX = cellBounds.X + cellBounds.Width - RightPadding - ((settings.Length - 1 - n + 1) * scale);
                        // Maps -25 to the top of the cell and -100 to the bottom; for example, on
                        // a 30-pixel cell -70 gives 45 × 0.4 = 18 pixels down.
                        var y = cellBounds.Y + ((-25 - settings[n]) * (cellBounds.Height / 75.0f));
						// Values outside that range are clamped so the line stays inside the cell.
						if (y < cellBounds.Y)
							y = cellBounds.Y;
						if (y > cellBounds.Y + cellBounds.Height - 1)
							y = cellBounds.Y + cellBounds.Height - 1;
						if (settings[n] <= LowSignal)
							pen.Color = isNico ? Color.LimeGreen : Color.OrangeRed;
						else if (settings[n] >= HighSignal)
							pen.Color = isNico ? Color.OrangeRed : Color.LimeGreen;
						else
							pen.Color = Color.Yellow;

						graphics.DrawLine(pen, rightX, y, leftX, y);

						// The newest segment is drawn again in white over its strength colour so
						// it stands out.
						if (n == settings.Length - 1)
						{
							pen.Color = Color.White;
							graphics.DrawLine(pen, rightX, y, leftX, y);
						}
						rightX = leftX;
					}
				}
			}
			else
			{
				// Any value other than an int array draws an empty cell.
				base.Paint(graphics, clipBounds, cellBounds, rowIndex,
							   cellState, null, null, errorText,
							   cellStyle, advancedBorderStyle, DataGridViewPaintParts.All);
			}
		}

		#endregion
	}

	/// <summary>
	/// A <see cref="T:RalnoVan.View.SparkLineCell"/> displayed in a column of the 
	/// host <see cref="T:System.Windows.Forms.DataGridView"/>.
	/// </summary>
	public sealed class SparkLineColumn : DataGridViewColumn
	{
		#region Constructors

		public SparkLineColumn()
		{
			CellTemplate = new SparkLineCell();
		}

		#endregion
	}
}
