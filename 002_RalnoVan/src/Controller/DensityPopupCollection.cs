using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

using RalnoVan.Model;

namespace RalnoVan.Controller
{
    public sealed class DensityPopupCollection : List<DensityPopup>
    {
        #region Getters/Setters
        /// <summary>
        /// Gets or sets my current popup.
        /// </summary>
        /// <value>My current popup.</value>
        private DensityPopup MyCurrentPopup
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the my unavailable bitmap.
        /// </summary>
        /// <value>The my unavailable bitmap.</value>
        private Bitmap MyUnavailableBitmap
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Once the list reaches this many popups, neighbouring pairs are merged and the sweeps per
        /// popup double.
        /// </summary>
        public int MaxPopups = 30;
        public int SweepsPerPopup = 20;

        public DensityPopupCollection()
        {
            MyCurrentPopup = new DensityPopup();

            if (IncomingSweepCollection.Instance.IsInitialized == true)
            {
                MyUnavailableBitmap = new Bitmap(IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep, IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax);
                using (Graphics g = Graphics.FromImage(MyUnavailableBitmap))
                {
                    g.Clear(Color.Gray);
                }
            }
        }

        public void AddSweeps(IEnumerable<SweepData> sweeps)
        {
            try
            {
                foreach (SweepData sweep in sweeps)
                {
                    // A rejected sweep stops the whole batch; the remaining sweeps are not added.
                    if (MyCurrentPopup.AddSweep(sweep))
                    {
                        // Once we have enough Sweeps for this popup, create the bitmap and add to popups
                        if (MyCurrentPopup.Count >= SweepsPerPopup)
                        {
                            MyCurrentPopup.CreateBitmap();
                            Add(MyCurrentPopup);

                            // If we have too many popups, we need to merge two down into one
                            if (base.Count >= MaxPopups)
                            {
                                MergePopups();
                            }

                            // Start a new current popup
                            MyCurrentPopup = new DensityPopup();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the first popup whose head time is at or after the given time, or null when the
        /// time is later than every popup.
        /// </summary>
        public DensityPopup GetPopupAt(DateTime time)
        {
            int count = 0;
            while (count < base.Count && time > base[count].MyHeadTime)
                count++;
            if (count < base.Count)
                return base[count];
            return null;
        }

        /// <summary>
        /// Merges the popups inside of the collection
        /// </summary>
        private void MergePopups()
        {
            // Merge!!!
            // With an odd count the last popup has no partner and stays as it is.
            for (int index = 0; index < base.Count - 1; index++)
            {
                base[index].Merge(base[index + 1]);
                base.RemoveAt(index + 1);
            }

            // Set the new number of sweeps per popup
            this.SweepsPerPopup = SweepsPerPopup * 2;
        }
    }
}
