/*
 * Event data holding a selected tab's index, its text and a third integer, BogusIndex. The
 * constructor sets all three, and private setters keep them fixed afterwards.
 */
namespace RalnoVan.View
{
	public sealed class TabSelectedEventArgs : System.EventArgs
	{
		//------------------------------------- Public Methods -----------------------------------

		public TabSelectedEventArgs(int i, string t, int s)
		{
			SelectedIndex = i;
			SelectedText = t;
			BogusIndex = s;
		}

		//------------------------------------- Public Properties --------------------------------

		public int SelectedIndex { get; private set; }
		public string SelectedText { get; private set; }
		public int BogusIndex { get; private set; }
	}
}
