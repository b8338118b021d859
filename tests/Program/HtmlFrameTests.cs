/*
 * Builds a clipboard HTML frame around a short fragment and checks that the header's ten-digit
 * offsets point at the html tag, the fragment, its end marker and the end of the text.
 */
using System.Text.RegularExpressions;
using FasdDesktopUi.Basics;
using Xunit;

namespace F4SD.Tests.Program
{
    public class HtmlFrameTests
    {
        [Fact]
        public void TheClipboardHeaderOffsetsPointAtTheHtmlAndTheFragment()
        {
            string content = "<b>Quick action protocol</b>";
            string frame = cUtility.GetHtmlFrame(content);

            // Reads exactly ten digits after the given name, so a header field of another width
            // would not match.
            int Offset(string name) => int.Parse(Regex.Match(frame, name + ":(\\d{10})").Groups[1].Value);
            // The content is ASCII only, so character positions from IndexOf equal the byte
            // offsets that the header holds.
            Assert.Equal(frame.IndexOf("<html>"), Offset("StartHTML"));
            Assert.Equal(frame.IndexOf(content), Offset("StartFragment"));
            Assert.Equal(frame.IndexOf("<!--EndFragment-->"), Offset("EndFragment"));
            Assert.Equal(frame.Length, Offset("EndHTML"));
        }
    }
}
