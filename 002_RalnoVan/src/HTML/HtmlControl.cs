/*
 * A WebBrowser that shows the local HTML file named by LocalFileName and handles navigations
 * itself. A link with the file scheme is resolved against the folder of the shown file and raised
 * as RecordingLinkClicked. Other links, when OpenWebLinks is on, go to LinkHelper.OpenLink with
 * the analytics medium and source. Both cases cancel the navigation inside the control. The file
 * is only navigated to after the first document has completed; before that, setting LocalFileName
 * just stores the name.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalnoVan.HTML
{
    public sealed class RecordingLinkEventArgs : EventArgs
    {
        public string Path { get; private set; }
        public RecordingLinkEventArgs(string path) { Path = path; }
    }

    public sealed class HtmlControl : WebBrowser
    {
        private bool _firstPageLoaded = false;
        private string _localName;
        private string _analyticsMedium = string.Empty;
        private string _analyticsSource = string.Empty;
        private bool _openWebLinks = false;

        public HtmlControl()
        {
            InitializeComponent();
        }

        [Category("Behavior")]
        public event EventHandler<RecordingLinkEventArgs> RecordingLinkClicked;

        [Category("Data")]
        public string AnalyticsMedium
        {
            get
            {
                return _analyticsMedium;
            }
            set
            {
                _analyticsMedium = value;
            }
        }

        [Category("Data")]
        public string AnalyticsSource
        {
            get
            {
                return _analyticsSource;
            }
            set
            {
                _analyticsSource = value;
            }
        }


        [Category("Behavior")]
        public bool OpenWebLinks
        {
            get { return _openWebLinks; }
            set { _openWebLinks = value; }
        }

        [Category("Data")]
        public string LocalFileName
        {
            get
            {
                return _localName;
            }
            set
            {
                _localName = value;
                if (_firstPageLoaded)
                {
                    openLocalFile();
                }
            }
        }

        private void openLocalFile()
        {
            string name = LocalFileName;

            // A fragment is cut only for the existence check. For "help/page.htm#top" the code
            // checks "help/page.htm" but navigates to the full path of "help/page.htm#top". A '#'
            // at position 0 is kept, because the index must be above 0.
            int index = LocalFileName.IndexOf('#');
            if (index > 0)
            {
                name = LocalFileName.Remove(index);
            }

            // If the file is missing, the current page stays as it is.
            if (File.Exists(name))
            {
                Navigate(Path.GetFullPath(LocalFileName));
            }
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            base.OnDocumentCompleted(e);
            if (!_firstPageLoaded)
            {
                _firstPageLoaded = true;
                openLocalFile();
            }
        }

        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            base.OnNavigating(e);
            if (e.Url.Scheme.Equals("file"))
            {
                //clicked a link on a page we are showing
                string dir = Path.GetDirectoryName(Path.GetFullPath(LocalFileName));
                string path = e.Url.Host + e.Url.AbsolutePath;
                path = path.Replace("%20", " ");
                path = Path.Combine(dir, path);
                OnRecordingLinkClicked(path);
                e.Cancel = true;
            }
            else if (OpenWebLinks && !e.Url.AbsolutePath.Equals("blank") && !e.Url.Scheme.Equals("mailto"))
            {
                //open in browser
                LinkHelper.OpenLink(e.Url.ToString(), AnalyticsMedium, AnalyticsSource);
                e.Cancel = true;
            }
        }

        private void OnRecordingLinkClicked(string path)
        {
            // The event is raised only when someone has subscribed.
            EventHandler<RecordingLinkEventArgs> handler = this.RecordingLinkClicked;
            if (handler != null)
            {
                RecordingLinkClicked(this, new RecordingLinkEventArgs(path));
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HtmlControl
            // 
            this.Name = "HtmlControl";
            this.Size = new System.Drawing.Size(480, 257);
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        #endregion Component Designer generated code

    }
}
