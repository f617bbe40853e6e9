/*
 * Opens a web link with the system handler after tagging it with utm_medium and utm_source query
 * values.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalnoVan.HTML
{
    public static class LinkHelper
    {
        public static void OpenLink(string url, string medium, string source)
        {
            StringBuilder sb = new StringBuilder(url, 100);
            char separator = url.Contains('?') ? '&' : '?';
            sb.Append(separator);
            sb.Append(@"utm_medium=");
            sb.Append(medium);
            sb.Append(@"&utm_source=");
            sb.Append(source);

            try
            {
                Process.Start(sb.ToString());
            }
            catch (Win32Exception e)
            {
                // Only this error code shows the exception message; other Win32Exceptions are
                // silently dropped.
                if (e.ErrorCode == -2147467259)
                {
                    _ = MessageBox.Show(e.Message);
                }
            }
            catch (Exception)
            {
                _ = MessageBox.Show("There was an error opening the link on the page:\n\n" + url, @"RalnoVan WiSPy");
            }
        }
    }
}
