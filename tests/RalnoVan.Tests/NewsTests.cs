/*
 * Checks that Download.UpdateFile replaces a local news file with a page fetched from a local
 * server, and that a failed fetch leaves the file untouched.
 */
using System.IO;
using RalnoVan.HTML;
using Xunit;

namespace RalnoVan.Tests
{
    public class NewsTests
    {
        [Fact]
        public void TheNewsFileIsReplacedByThePageWithAQuoteAfterItsFirstTag()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<p>old</p>");
            string url;
            // The server is disposed only after UpdateFile returns.
            using (LocalServer.Start("<html><body>fresh news</body></html>", out url))
                Download.UpdateFile(file, url);
            string text = File.ReadAllText(file);
            Assert.StartsWith("<html>", text);
            // A blockquote tag is expected right after the page's first tag: "<html>" is followed
            // by "<blockquote><body>".
            Assert.Contains("<blockquote><body>fresh news</body>", text);
            Assert.DoesNotContain("old", text);
        }

        [Fact]
        public void AFailedDownloadLeavesTheNewsFileAsItWas()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<p>old</p>");
            string url;
            // The server is disposed before the download starts, so the request to its url gets no
            // answer.
            LocalServer.Start("", out url).Dispose();
            Download.UpdateFile(file, url);
            Assert.Equal("<p>old</p>", File.ReadAllText(file));
        }
    }
}
