/*
 * Hides a shared panel behind a wait cursor while work runs and shows it again afterwards with the
 * default cursor. Both calls do nothing until MyDefaultPanel is assigned.
 */
using System.Windows.Forms;

namespace RalnoVan.View
{
  public static class WorkingScreenController
  {
    private static Panel _myDefaultPanel;

    public static Panel MyDefaultPanel
    {
      get { return _myDefaultPanel; }
      set { _myDefaultPanel = value; }
    }

    public static void ShowWorkingScreen()
    {
      if (MyDefaultPanel != null)
      {
        MyDefaultPanel.Visible = false;
        MyDefaultPanel.Cursor = Cursors.WaitCursor;
      }
    }

    public static void HideWorkingScreen()
    {
      if (MyDefaultPanel != null)
      {
        MyDefaultPanel.Visible = true;
        MyDefaultPanel.Cursor = Cursors.Default;
      }
    }
  }
}
