/*
 * Walks the blocks of a WPF flow document recursively and appends their content to a
 * caller-supplied StringBuilder. There are two parallel walks: the Unicode one writes plain text
 * with "1. " or "- " list markers and an "[Image]" placeholder, and the Html one writes p,
 * ol/ul/li, span with strong/em/u, and images embedded as base64 PNG data URIs. Lists recurse back
 * into the block walk with isBlockFromList set to true. Each method catches and logs its own
 * exceptions, so text already appended stays and the enclosing loop carries on; blocks other than
 * paragraphs, lists and image containers produce nothing.
 */
using LORDALIX.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace FasdDesktopUi.Basics.Helper;


public static class cRichTextBoxHelper
{
    #region Unicode Convert
    /// <summary>
    /// Each paragraph, list and image ends with a newline. Because list items recurse back into
    /// this method, a decimal list with items "a" and "b" yields "1. a\n2. b\n" and then one more
    /// blank line from the list's own AppendLine.
    /// </summary>
    public static void TraverseBlockAsUnicode(BlockCollection blocks, StringBuilder stringBuilder, bool isBlockFromList = false)
    {
        try {
            // Iterate through each block in the RichTextBox
            foreach (var block in blocks)
        {
            if (block is Paragraph paragraph)
            {
                TraverseParagraphAsUnicode(paragraph, stringBuilder);
                stringBuilder.AppendLine();
            }
            else if (block is List list)
            {
                TraverseListAsUnicode(list, stringBuilder);
                stringBuilder.AppendLine();
            }
            else if (block is BlockUIContainer container)
            {
                // If the block container is an image
                if (container.Child is Image image)
                {
                    TraverseImageAsUnicode(image, stringBuilder);
                    stringBuilder.AppendLine();
                }
            }
        }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    /// <summary>
    /// Run inlines add text at any depth: the walk descends into spans (Bold, Italic and Hyperlink
    /// derive from Span), and line breaks become newlines.
    /// </summary>
    private static void TraverseParagraphAsUnicode(Paragraph paragraph, StringBuilder stringBuilder)
    {
        try {
            // Iterate through each inline element in the paragraph
            foreach (var inline in paragraph.Inlines)
            {
                TraverseInlineAsUnicode(inline, stringBuilder);
            }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    private static void TraverseInlineAsUnicode(Inline inline, StringBuilder stringBuilder)
    {
        if (inline is Run run)
        {
            stringBuilder.Append(run.Text);
        }
        else if (inline is LineBreak)
        {
            stringBuilder.AppendLine();
        }
        else if (inline is Span span)
        {
            foreach (var spanInline in span.Inlines)
            {
                TraverseInlineAsUnicode(spanInline, stringBuilder);
            }
        }
    }

    private static void TraverseListAsUnicode(List list, StringBuilder stringBuilder)
    {
        try {
            // Check if it is an ordered Or Unordered list
            if (list.MarkerStyle == TextMarkerStyle.Decimal)
            {
                // If the list is ordered
                for (int i = 0; i < list.ListItems.Count; i++)
                {
                    stringBuilder.Append((i + 1).ToString() + ". ");
                    TraverseBlockAsUnicode(list.ListItems.ElementAt(i).Blocks, stringBuilder, true);
                }
            }
            else
            {
                // If the list is unordered
                foreach (var block in list.ListItems)
                {
                    stringBuilder.Append("- ");
                    TraverseBlockAsUnicode(block.Blocks, stringBuilder, true);
                }
            }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    private static void TraverseImageAsUnicode(System.Windows.Controls.Image image, StringBuilder stringBuilder)
    {
        try {
            // The image's content is never read; only a fixed placeholder is written.
            stringBuilder.Append("[Image]");
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }
    #endregion Unicode Convert

    #region Html Convert
    /// <summary>
    /// Paragraphs get &lt;p&gt; only at top level. Inside a list item they are written bare within
    /// &lt;li&gt;, so several paragraphs in one item run together.
    /// </summary>
    public static void TraverseBlockAsHtml(BlockCollection blocks, StringBuilder stringBuilder, bool isBlockFromList = false)
    {
        try {
            // Iterate through each block in the RichTextBox
            foreach (var block in blocks)
        {
            if (block is Paragraph paragraph)
            {
                if (!isBlockFromList)
                {
                    stringBuilder.Append("<p>");
                }
                TraverseParagraphAsHtml(paragraph, stringBuilder);
                if (!isBlockFromList)
                {
                    stringBuilder.Append("</p>");
                }
            }
            else if (block is List list)
            {
                // Uses the same Decimal test as the plain-text walk to choose ol or ul.
                stringBuilder.Append(list.MarkerStyle == TextMarkerStyle.Decimal ? "<ol>" : "<ul>");
                TraverseListAsHtml(list, stringBuilder);
                stringBuilder.Append(list.MarkerStyle == TextMarkerStyle.Decimal ? "</ol>" : "</ul>");
            }
            else if (block is BlockUIContainer container)
            {
                // If the block container is an image
                if (container.Child is Image image)
                {
                    TraverseImageAsHtml(image, stringBuilder);
                }
            }
        }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    private static void TraverseParagraphAsHtml(Paragraph paragraph, StringBuilder stringBuilder)
    {
        try {
            // Iterate through each inline element in the paragraph
            foreach (var inline in paragraph.Inlines)
            {
                TraverseInlineAsHtml(inline, stringBuilder);
            }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    /// <summary>
    /// Descends recursively into spans, so Runs at any depth are written. Inline types other than
    /// Run and Span, such as LineBreak, produce nothing.
    /// </summary>
    private static void TraverseInlineAsHtml(Inline inline, StringBuilder stringBuilder)
    {
        try
        {
            if (inline is Run run)
            {
                TraverseRunAsHtml(run, stringBuilder);
            }
            else if (inline is Span span)
            {
                // If the inline is a span, there might be a run, nested inside the span
                foreach (var spanInline in span.Inlines)
                {
                    TraverseInlineAsHtml(spanInline, stringBuilder);
                }
            }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    private static void TraverseListAsHtml(List list, StringBuilder stringBuilder)
    {
        try {
            foreach (var item in list.ListItems)
            {
                // AppendLine puts a newline right after the opening tag; in HTML this is only
                // whitespace.
                stringBuilder.AppendLine("<li>");
                TraverseBlockAsHtml(item.Blocks, stringBuilder, true);
                stringBuilder.Append("</li>");
            }
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    /// <summary>
    /// Re-encodes the image as PNG whatever its original format. The Source must be a BitmapImage;
    /// any other source becomes null, BitmapFrame.Create throws, and the image is logged and
    /// omitted, because nothing is appended until encoding succeeds.
    /// </summary>
    private static void TraverseImageAsHtml(System.Windows.Controls.Image image, StringBuilder stringBuilder)
    {
        try
        {
            // Extract the image bytes from the System.Windows.Controls.Image control
            byte[] imageBytes;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BitmapImage bitmapImage = image.Source as BitmapImage;
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(memoryStream);
                imageBytes = memoryStream.ToArray();
            }

            // Include the image bytes in the string builder
            stringBuilder.AppendLine("<img src=\"data:image/png;base64,");
            stringBuilder.Append(Convert.ToBase64String(imageBytes));
            stringBuilder.Append("\"/>");
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }

    /// <summary>
    /// Wraps the text in strong, then em, then u, so a run that is bold, italic and underlined
    /// becomes &lt;u&gt;&lt;em&gt;&lt;strong&gt;text&lt;/strong&gt;&lt;/em&gt;&lt;/u&gt;. Font
    /// weight and style are read from the Run, and in WPF these values are inherited from enclosing
    /// spans.
    /// </summary>
    public static void TraverseRunAsHtml(Run run, StringBuilder stringBuilder)
    {
        try {
            string tagAttributes = string.Empty;
            string runText = System.Net.WebUtility.HtmlEncode(run.Text);

            if (run.FontWeight == FontWeights.Bold)
            {
                runText = runText.Insert(0, "<strong>");
                runText = runText + "</strong>";
            }
            if (run.FontStyle == FontStyles.Italic)
            {
                runText = runText.Insert(0, "<em>");
                runText = runText + "</em>";
            }
            if (run.TextDecorations != null && run.TextDecorations.Count > 0)
            {
                // Only the first decoration is checked, so underline is detected only when it
                // comes first; other decoration types are ignored.
                if (run.TextDecorations.FirstOrDefault()?.Location == TextDecorationLocation.Underline)
                {
                    runText = runText.Insert(0, "<u>");
                    runText = runText + "</u>";
                }
            }
            // A size of 12 is treated as the default and left out; any other size becomes an
            // inline style, for example 16 gives style="font-size: 16px; ".
            if (run.FontSize != 12)
            {
                tagAttributes += string.Format("font-size: {0}px; ", run.FontSize);
            }

            if (!string.IsNullOrWhiteSpace(tagAttributes))
            {
                tagAttributes = tagAttributes.Insert(0, "style=\"");
                tagAttributes = tagAttributes + "\"";
            }

            // With no attributes the tag is written as "<span >".
            stringBuilder.AppendLine("<span " + tagAttributes + ">");
            stringBuilder.Append(runText);
            stringBuilder.Append("</span>");
        }
        catch(Exception ex) {
            cLogManager.LogException(ex, LORDALIX.Logging.LogLevels.Normal);
        }
    }
    #endregion Html Convert
}
