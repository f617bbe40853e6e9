/*
 * Wraps a drop-down list of integer-keyed entries with previous/next buttons and raises
 * SelectionChangedEvent when the chosen key differs from CurrentSettingsIndex. Bind loads a
 * Dictionary<int, string>, so every item is a KeyValuePair<int, string>, and the handlers cast to
 * that. The buttons move SelectedIndex by one, which re-enters
 * SettingsComboBox_SelectedIndexChanged. That handler refreshes the buttons' enabled state and
 * reports the change. DeviceMode and RecordingMode switch the label text, button visibility and
 * combo layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVan.View
{
	public sealed partial class SessionNavigatorUnit : UserControl
	{
		#region Fields

        /// <summary>
        /// Holds the key of the last reported selection, not its list position.
        /// </summary>
        public int CurrentSettingsIndex;

		#endregion

		#region Properties

        public override Color ForeColor
        {
            set
            {
                label1.ForeColor = value;
                base.ForeColor = value;
            }
            // Reads from the label, so it returns what the label shows.
            get
            {
                return label1.ForeColor;
            }
        }

        public int Count
        {
            get { return settingsComboBox.Items.Count; }
        }

		#endregion

		#region Events

	    public event EventHandler SelectionChangedEvent;

		#endregion

		#region Constructors

		public SessionNavigatorUnit()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

        private void InvokeSelectionChangedEvent()
        {
            // Skips raising the event when there are no subscribers.
            if (SelectionChangedEvent != null) SelectionChangedEvent(this, new EventArgs());
        }

        /// <summary>
        /// Example: with keys 5, 7, 9 and CurrentSettingsIndex 5, picking 7 enables both buttons,
        /// stores 7 and raises the event. Picking 7 again only refreshes the buttons.
        /// </summary>
        private void SettingsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selected = (System.Collections.Generic.KeyValuePair<int, string>)settingsComboBox.SelectedItem;
            var index = selected.Key;
            // Runs before the early return, so the buttons are refreshed even when the key is
            // unchanged.
            UpdateSettingsMenu(index);
            if (index == CurrentSettingsIndex) return;
            CurrentSettingsIndex = index;
            InvokeSelectionChangedEvent();
        }

        private void NextSettingsButton_Click(object sender, EventArgs e)
        {
            var index = settingsComboBox.SelectedIndex + 1;
            // On the last item, index equals Count and nothing changes.
            if (settingsComboBox.Items.Count > index)
            {
                settingsComboBox.SelectedIndex = index;
            }
        }

        private void PrevSettingsButton_Click(object sender, EventArgs e)
        {
            int index = settingsComboBox.SelectedIndex - 1;
            // On the first item, index becomes -1 and is skipped.
            if (index >= 0)
            {
                settingsComboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Updates the enabled state of the prev/next buttons depending on whether the selected settings
        /// file is the first or last one, respectively.
        /// </summary>
        /// <param name="settingsId">The ID of the settings file currently selected.</param>
        private void UpdateSettingsMenu(int settingsId)
        {
            // Compares keys, not positions. This needs at least one item, and Bind never binds an
            // empty dictionary.
            var firstItem = (System.Collections.Generic.KeyValuePair<int, string>)settingsComboBox.Items[0];
            prevSettingsButton.Enabled = (settingsId != firstItem.Key);
            var lastItem = (System.Collections.Generic.KeyValuePair<int, string>)settingsComboBox.Items[settingsComboBox.Items.Count - 1];
            nextSettingsButton.Enabled = (settingsId != lastItem.Key);
        }

        public void Bind(System.Collections.Generic.Dictionary<int, string> getSettingsList)
        {
            // An empty dictionary leaves the items and the Enabled state as they were.
            if (getSettingsList.Count == 0) return;

            // BindingSource enumerates the dictionary as KeyValuePair<int, string>, whose Value
            // and Key properties are named below.
            settingsComboBox.DataSource = new System.Windows.Forms.BindingSource(getSettingsList, null);
            settingsComboBox.DisplayMember = "Value";
            settingsComboBox.ValueMember = "Key";

            Enabled = true;
        }

        /// <summary>
        /// Sets this control to Device mode: clears and hides navigation buttons and adjusts
        /// number/placement of combo box
        /// </summary>
        public void DeviceMode()
        {
            label1.Text = "Select Settings File";

            prevSettingsButton.Visible =
                nextSettingsButton.Visible = false;

            // Widens the combo box into the space left by the hidden buttons.
            settingsComboBox.Location = new System.Drawing.Point(10, 22);
            settingsComboBox.Size = new System.Drawing.Size(211, 21);
        }

        public void RecordingMode()
        {
            label1.Text = "Select Recording File";

            prevSettingsButton.Visible =
                nextSettingsButton.Visible = true;

            settingsComboBox.Location = new System.Drawing.Point(61, 22);
            settingsComboBox.Size = new System.Drawing.Size(160, 21);
        }

        public void SelectByKey(int key)
        {
            foreach (var item in settingsComboBox.Items)
            {
                var current = (System.Collections.Generic.KeyValuePair<int, string>) item;
                if (current.Key != key) continue;
                // Assigning SelectedItem goes through the change handler, which raises the event
                // only if the key differs.
                settingsComboBox.SelectedItem = current;
            }
        }

		#endregion
    }
}
