using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace RalnoVan.HTML
{
    public sealed class Download
    {
        public Download()
        {
        }

        /// <summary>
        /// Replaces localFile with the remote copy, then inserts "&lt;blockquote&gt;" after the
        /// first '&gt;'. With no '&gt;', IndexOf gives -1 and the text goes at the very start. Any
        /// failure is swallowed; a failed download inserts nothing.
        /// </summary>
        public static void UpdateFile(string localFile, string remotePath)
        {
            try
            {
                int size = DownloadFile(remotePath, localFile);

                //insert a blockquote after the first closing angle bracket.
                string text = File.ReadAllText(localFile);
                int index = text.IndexOf('>');
                StringBuilder sb = new StringBuilder();
                _ = sb.AppendLine();
                _ = sb.Append(@"<blockquote>");
                text = text.Insert(index + 1, sb.ToString());
                File.WriteAllText(localFile, text);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the number of bytes written. A failed request or a broken transfer throws,
        /// after the response and streams are closed.
        /// </summary>
        private static int DownloadFile(string remoteFilename, string localFilename)
        {
            // Function will return the number of bytes processed
            // to the caller. Initialize to 0 here.
            int bytesProcessed = 0;

            // Assign values to these objects here so that they can
            // be referenced in the finally block
            Stream remoteStream = null;
            Stream localStream = null;
            WebResponse response = null;

            // Use a try/finally block as both the WebRequest and Stream
            // classes throw exceptions upon error
            try
            {
                // Create a request for the specified remote file name
                WebRequest request = WebRequest.Create(remoteFilename);
                {
                    // Send the request to the server and retrieve the
                    // WebResponse object 
                    response = request.GetResponse();
                    if (null != response)
                    {
                        // Once the WebResponse object has been retrieved,
                        // get the stream object associated with the response's data
                        remoteStream = response.GetResponseStream();

                        // Create the local file
                        localStream = File.Create(localFilename);

                        // Allocate a 1k buffer
                        byte[] buffer = new byte[1024];
                        int bytesRead;

                        // The final pass reads 0 bytes and writes nothing, which ends the loop.
                        do
                        {
                            // Read the remote data into the buffer
                            bytesRead = remoteStream.Read(buffer, 0, buffer.Length);

                            // Write the data from the buffer to the local file
                            localStream.Write(buffer, 0, bytesRead);
                            bytesProcessed += bytesRead;

                        } while (bytesRead > 0);
                    }
                }
            }
            finally
            {
                // Close the response and streams objects here 
                // to make sure they're closed even if an exception
                // is thrown at some point
                if (null != response)
                    response.Close();
                if (null != remoteStream)
                    remoteStream.Close();
                if (null != localStream)
                    localStream.Close();
            }
            // Return the total number of bytes processed to the caller.
            return bytesProcessed;
        }
    }
}
