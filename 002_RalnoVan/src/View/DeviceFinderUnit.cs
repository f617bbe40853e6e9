using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVan.Controller;
using RalnoVan.Model;

namespace RalnoVan.View
{
    /// <summary>
    /// Device finder: the average amplitude of the band picked with "Find this signal", graphed
    /// over the data window's time span. It registers itself with the controller, which feeds it
    /// one value per waterfall line.
    /// </summary>
    public sealed class DeviceFinderUnit : ChanalyzerBaseView
    {
        private const long LineId = 0;
        private readonly WiSpyController _myWiSpyController;
        private readonly TimeCourseGraph _myTimeCourseGraph = new TimeCourseGraph();

        public DeviceFinderUnit(WiSpyController controller)
        {
            _myWiSpyController = controller;
            _myTimeCourseGraph.Dock = DockStyle.Fill;
            _myTimeCourseGraph.MyLineWidth = 2;
            _myTimeCourseGraph.MyUnitLabel = ResourceService.GetString("PowerLabel");
            _myTimeCourseGraph.MyMinMagnitude = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi];
            _myTimeCourseGraph.MyMaxMagnitude = 0;
            _myTimeCourseGraph.MyShowMinuteLinesFlag = true;
            _myTimeCourseGraph.AddLine(LineId, Color.Yellow, false, DisplayedName);
            _myTimeCourseGraph[LineId].MyVisibleFlag = true;
            Controls.Add(_myTimeCourseGraph);
            UpdateTimeSpan();
            controller.MyDeviceFinderUnit = this;
        }

        public override string DisplayedName
        {
            get { return "Device Finder"; }
        }

        public void UpdateGraph(int zoomedAvgRssi, DateTime time)
        {
            _myTimeCourseGraph[LineId].AddPoint(IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[zoomedAvgRssi], time);
            _myTimeCourseGraph.Invalidate();
        }

        /// <summary>
        /// Follows the data window after it was moved or resized; an empty window (head MinValue)
        /// is shown as ending now.
        /// </summary>
        public void UpdateTimeSpan()
        {
            DataWindow window = DataPlayer.Instance.MyDataWindow;
            _myTimeCourseGraph.MyHeadTime = window.MyHeadTime == DateTime.MinValue ? DateTime.Now : window.MyHeadTime;
            _myTimeCourseGraph.MyTimeSpan = window.MyTimeSpan;
        }

        public void Close()
        {
            if (_myWiSpyController.MyDeviceFinderUnit == this)
                _myWiSpyController.MyDeviceFinderUnit = null;
            Dispose();
        }
    }
}
