// Stand-in for SautinSoft's HtmlToRtf component: a small HTML-to-RTF converter covering text,
// paragraphs, line breaks, headings, bold/italic, table rows, PNG images and a footer. It keeps
// the serial it is given, checks nothing and makes no key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SautinSoft
{
    public class HtmlToRtf
    {
        private static readonly Regex Noise = new Regex(
            @"<!--.*?-->|<(script|style|head|title)\b.*?</\1\s*>|<![^>]*>|<\?.*?>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private static readonly Regex Token = new Regex(
            @"<(/?)([a-zA-Z][a-zA-Z0-9]*)\b[^>]*>|[^<]+|<", RegexOptions.Singleline);

        private static readonly Regex Whitespace = new Regex(@"[ \t\r\n\f]+");

        private static readonly Regex Source = new Regex(@"\ssrc\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);

        private static readonly Regex Entity = new Regex(@"&(#[0-9]+|#[xX][0-9a-fA-F]+|[a-zA-Z]+);");

        private static readonly HashSet<string> BlockTags = new HashSet<string>
        {
            "p", "div", "li", "ul", "ol", "table", "blockquote", "hr", "pre"
        };

        public HtmlToRtf()
        {
            PageStyle = new CPageStyle();
        }

        public enum eOutputFormat
        {
            Rtf
        }

        public enum eEncoding
        {
            AutoDetect
        }

        public string Serial { get; set; }

        /// <summary>
        /// Neither setting is read: input always goes through ReadHtml's detection and output is
        /// always RTF, whereas the real component writes the format that is set.
        /// </summary>
        public eOutputFormat OutputFormat { get; set; }

        public eEncoding Encoding { get; set; }

        public CPageStyle PageStyle { get; }

        public CHeaderFooter Footer { get; set; }

        public class CPageStyle
        {
            public CPageSize PageSize { get; } = new CPageSize();
        }

        public class CPageSize
        {
            // Twips (1/1440 inch); A4 until a size is chosen.
            internal int Width = 11906;
            internal int Height = 16838;

            public void Letter()
            {
                Width = 12240;
                Height = 15840;
            }
        }

        public class CHeaderFooter
        {
            internal readonly StringBuilder Content = new StringBuilder();

            public void Text(string text)
            {
                Content.Append(text);
            }
        }

        /// <summary>Returns 0 on success, 1 when the HTML cannot be read, 2 when the RTF cannot be written.</summary>
        public int ConvertFile(string htmlFile, string rtfFile)
        {
            string html;
            try
            {
                html = ReadHtml(htmlFile);
            }
            catch (Exception)
            {
                return 1;
            }
            try
            {
                File.WriteAllText(rtfFile, Convert(html, Path.GetDirectoryName(Path.GetFullPath(htmlFile))), System.Text.Encoding.ASCII);
            }
            catch (Exception)
            {
                return 2;
            }
            return 0;
        }

        // AutoDetect: a byte order mark wins, then strict UTF-8, else Windows-1252.
        private static string ReadHtml(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
            {
                return System.Text.Encoding.UTF8.GetString(b, 3, b.Length - 3);
            }
            if (b.Length >= 2 && (b[0] == 0xFF && b[1] == 0xFE || b[0] == 0xFE && b[1] == 0xFF))
            {
                var utf16 = b[0] == 0xFF ? System.Text.Encoding.Unicode : System.Text.Encoding.BigEndianUnicode;
                return utf16.GetString(b, 2, b.Length - 2);
            }
            try
            {
                return new UTF8Encoding(false, true).GetString(b);
            }
            catch (DecoderFallbackException)
            {
                return System.Text.Encoding.GetEncoding(1252).GetString(b);
            }
        }

        private string Convert(string html, string htmlDirectory)
        {
            var body = new RtfBody();
            foreach (Match m in Token.Matches(Noise.Replace(html, " ")))
            {
                // Any tag not handled below, such as links, underline, span or font, is dropped
                // with its attributes, so hyperlinks, CSS and colours are lost, unlike in the real
                // component.
                if (!m.Groups[2].Success)
                {
                    body.Text(m.Value);
                    continue;
                }
                bool close = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                int delta = close ? -1 : 1;
                if (tag.Length == 2 && tag[0] == 'h' && tag[1] >= '1' && tag[1] <= '6')
                {
                    body.Block();
                    body.Heading = close ? 0 : tag[1] - '0';
                }
                else if (BlockTags.Contains(tag))
                {
                    // List items become plain paragraphs, and ul and ol add nothing, so no bullet
                    // or number is written, where the real component renders list markers.
                    body.Block();
                }
                else if (tag == "br")
                {
                    body.LineBreak();
                }
                else if (tag == "tr")
                {
                    // Table rows become ordinary paragraphs with cells split by tabs, not RTF
                    // table rows with cell borders as the real component writes.
                    body.Block();
                    body.CellIndex = 0;
                }
                else if (tag == "td" || tag == "th")
                {
                    if (!close)
                    {
                        body.Cell();
                    }
                    if (tag == "th")
                    {
                        body.Bold = Math.Max(0, body.Bold + delta);
                    }
                }
                else if (tag == "img" && !close)
                {
                    // Only PNG files found next to the HTML are embedded here; other image formats
                    // such as JPEG and GIF, which the real component embeds, are left out.
                    body.Picture(Picture(m.Value, htmlDirectory));
                }
                else if (tag == "b" || tag == "strong")
                {
                    body.Bold = Math.Max(0, body.Bold + delta);
                }
                else if (tag == "i" || tag == "em")
                {
                    body.Italic = Math.Max(0, body.Italic + delta);
                }
            }
            body.Block();

            var rtf = new StringBuilder();
            rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}").Append('\n');
            // Margins are fixed at one inch here, whereas the real component lets them be set
            // through its page style.
            rtf.AppendFormat(@"\paperw{0}\paperh{1}\margl1440\margr1440\margt1440\margb1440",
                PageStyle.PageSize.Width, PageStyle.PageSize.Height).Append('\n');
            if (Footer != null && Footer.Content.Length > 0)
            {
                rtf.Append(@"{\footer\pard\plain\qc\f0\fs18 ");
                foreach (char c in Footer.Content.ToString())
                {
                    Escape(rtf, c);
                }
                rtf.Append(@"\par}").Append('\n');
            }
            rtf.Append(@"\pard\plain\sa120\f0\fs24 ").Append(body.Output).Append("}\n");
            return rtf.ToString();
        }

        // The PNG an <img> names, its path relative to the HTML file, as an RTF picture of its own
        // size; nothing when the file can't be read as a PNG.
        private static string Picture(string tag, string htmlDirectory)
        {
            Match source = Source.Match(tag);
            if (!source.Success)
            {
                return string.Empty;
            }
            string name = Uri.UnescapeDataString(Decode(source.Groups[1].Value + source.Groups[2].Value + source.Groups[3].Value));
            byte[] png;
            try
            {
                png = File.ReadAllBytes(Path.Combine(htmlDirectory, name));
            }
            catch (Exception)
            {
                return string.Empty;
            }
            if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
            {
                return string.Empty;
            }
            // The IHDR chunk holds the width and height in pixels, big-endian, at bytes 16 and 20.
            int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            var pict = new StringBuilder();
            pict.AppendFormat(@"{{\pict\pngblip\picw{0}\pich{1}\picwgoal{2}\pichgoal{3} ", width, height, width * 15, height * 15);
            foreach (byte b in png)
            {
                pict.Append(b.ToString("x2"));
            }
            return pict.Append('}').ToString();
        }

        private static string Decode(string text)
        {
            // Only these six named entities and numeric ones are decoded; any other named entity,
            // such as &copy;, stays as literal text, unlike in the real converter.
            return Entity.Replace(text, m =>
            {
                string e = m.Groups[1].Value;
                switch (e)
                {
                    case "amp": return "&";
                    case "lt": return "<";
                    case "gt": return ">";
                    case "quot": return "\"";
                    case "apos": return "'";
                    case "nbsp": return "\u00A0";
                }
                if (e[0] != '#')
                {
                    return m.Value;
                }
                bool hex = e.Length > 1 && (e[1] == 'x' || e[1] == 'X');
                try
                {
                    int code = System.Convert.ToInt32(e.Substring(hex ? 2 : 1), hex ? 16 : 10);
                    return char.ConvertFromUtf32(code);
                }
                catch (Exception)
                {
                    return m.Value;
                }
            });
        }

        private static void Escape(StringBuilder sb, char c)
        {
            if (c == '\\' || c == '{' || c == '}')
            {
                sb.Append('\\').Append(c);
            }
            else if (c > 127)
            {
                sb.Append(@"\u").Append((short)c).Append('?');
            }
            else if (c >= 32)
            {
                sb.Append(c);
            }
        }

        // Body text with the formatting state; control words are emitted only when text needs them.
        private sealed class RtfBody
        {
            private static readonly int[] HeadingSizes = { 48, 40, 34, 30, 28, 26 };
            private const int BaseSize = 24;

            public readonly StringBuilder Output = new StringBuilder();
            public int Bold;
            public int Italic;
            public int Heading;
            public int CellIndex;
            private bool _curBold;
            private bool _curItalic;
            private int _curSize = BaseSize;
            private bool _paraOpen;
            private bool _lineEmpty = true;
            private bool _pendingSpace;

            public void Block()
            {
                if (_paraOpen)
                {
                    Output.Append("\\par\n");
                }
                _paraOpen = false;
                _lineEmpty = true;
                _pendingSpace = false;
            }

            public void LineBreak()
            {
                Output.Append(@"\line ");
                _paraOpen = true;
                _lineEmpty = true;
                _pendingSpace = false;
            }

            public void Picture(string rtf)
            {
                if (rtf.Length == 0)
                {
                    return;
                }
                Output.Append(rtf);
                _paraOpen = true;
                _lineEmpty = false;
                _pendingSpace = false;
            }

            public void Cell()
            {
                if (CellIndex++ > 0)
                {
                    Output.Append(@"\tab ");
                    _paraOpen = true;
                }
                _lineEmpty = true;
                _pendingSpace = false;
            }

            public void Text(string raw)
            {
                foreach (char c in Decode(Whitespace.Replace(raw, " ")))
                {
                    if (c == ' ')
                    {
                        _pendingSpace = !_lineEmpty;
                        continue;
                    }
                    if (_pendingSpace)
                    {
                        Output.Append(' ');
                        _pendingSpace = false;
                    }
                    SyncFormat();
                    Escape(Output, c);
                    _paraOpen = true;
                    _lineEmpty = false;
                }
            }

            private void SyncFormat()
            {
                bool bold = Bold > 0 || Heading > 0;
                bool italic = Italic > 0;
                int size = Heading > 0 ? HeadingSizes[Heading - 1] : BaseSize;
                if (bold == _curBold && italic == _curItalic && size == _curSize)
                {
                    return;
                }
                if (bold != _curBold)
                {
                    Output.Append(bold ? @"\b" : @"\b0");
                }
                if (italic != _curItalic)
                {
                    Output.Append(italic ? @"\i" : @"\i0");
                }
                if (size != _curSize)
                {
                    Output.Append(@"\fs").Append(size);
                }
                Output.Append(' ');
                _curBold = bold;
                _curItalic = italic;
                _curSize = size;
            }
        }
    }
}
