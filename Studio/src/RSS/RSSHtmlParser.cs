/*
 * Converts the limited HTML in RSS item descriptions into WPF flow content. A regex splits the
 * markup into text and tag segments. Parse walks the segments with a stack of open TextElements;
 * the element on top decides where each run, line break, image, bold span, list item or hyperlink
 * is attached, and the Get* helpers create paragraphs and lists on demand. GetReadMoreLink and
 * Parse share one convention: a text segment reading "Click here to read more", with its opening
 * anchor tag as the previous segment.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Daltemex.Studio.Services;
using System.Windows.Media;

namespace Daltemex.Studio.RSS
{   
    internal static class RSSHtmlParser
    {                
        /// <summary>
        /// Four alternatives: text between tags, a self-closing tag, any other tag, and a closing
        /// tag, which the third alternative already matches. A '&lt;' or '&gt;' outside a complete
        /// tag matches nothing and is dropped, so "a &lt; b" yields the segments "a " and " b".
        /// </summary>
        private const string _HtmlPattern = "([^<>]+)|(<[^<>]*/>)|(<[^<>]*>)|(</[^<>]*>)";
        /// <summary>
        /// First run of characters other than '&lt;', '/', '&gt;' or whitespace, which is the tag
        /// name: "&lt;br /&gt;" gives br and "&lt;/a&gt;" gives a. Names are compared with
        /// lowercase literals case-sensitively, so an upper-case tag such as &lt;B&gt; is not
        /// recognised.
        /// </summary>
        private const string _TagContentsPattern = "[^</>\\s]+";
        /// <summary>
        /// The match stops before the closing quote; callers take the text after the first quote as
        /// the URI.
        /// </summary>
        private const string _HREFContentsPattern = "href=\"[^\"]*";
        private const string _ImageSourceContentsPattern = "src=\"[^\"]*";
        private static readonly Regex _TagParser;
        private static readonly Regex _ContentParser;
        private static readonly Regex _HREFContentParser;
        private static readonly Regex _SRCContentParser;

        static RSSHtmlParser()
        {
            _TagParser = new Regex(_HtmlPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            _ContentParser = new Regex(_TagContentsPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            _HREFContentParser = new Regex(_HREFContentsPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            _SRCContentParser = new Regex(_ImageSourceContentsPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        }


        /// <summary>
        /// Three or fewer segments return null without scanning. The scan runs from the end, so the
        /// last matching text wins; index 0 is never checked because it has no segment before it.
        /// </summary>
        public static Uri GetReadMoreLink(string html)
        {
            var segments = GetSegmentsFromLine(html);
            if(segments.Count <= 3)
                return null;

            for(int i = segments.Count - 1; i > 0; i--)
            {
                // This is a case-insensitive whole-segment match. The previous segment is taken as
                // the opening anchor tag, and GetHRef returns null if it has no absolute href.
                if (String.Compare(segments[i], "Click here to read more", true) == 0)
                {
                    //Get RSS Link
                    return GetHRef(segments[i - 1]);
                }
            }

            return null;
        }

        /// <summary>
        /// An empty string yields an empty Section; a null string throws in GetSegmentsFromLine.
        /// </summary>
        public static Section Parse(string html)
        {            
            var segments = GetSegmentsFromLine(html);

            #region Remove 'Click Here' Text
            if (segments.Count > 3)
            {
                for (int i = segments.Count - 1; i > 0; i--)
                {
                    if (String.Compare(segments[i], "Click here to read more", true) == 0)
                    {
                        // Drops the opening tag, the read-more text and the segment after it
                        // (normally </a>), which is the same anchor GetReadMoreLink reads.
                        segments.RemoveRange(i - 1, 3);                        
                        break;
                    }
                }
            }

            // Strips trailing break tags, re-reading the last index after each removal. Only
            // segments beginning with "<br " count, so "<br/>" without a space stays; an empty
            // list ends the loop at once.
            for (int i = segments.Count - 1; i >= 0; i = segments.Count - 1)
            {
                if (segments[i].StartsWith("<br "))
                {
                    segments.RemoveAt(i);
                    continue;
                }
                break;
            }
            #endregion
            
            var section = new Section();
            // The element on top of the stack receives new content; Parse starts with the root
            // section at the bottom.
            var elementStack = new Stack<TextElement>();
            elementStack.Push(section);
            for(int i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                if (segment.StartsWith("<"))
                {
                    //Tag
                    var type = _ContentParser.Match(segment).Value;
                    // End tags pop only for a, b and li. "</a>" pops only when a Hyperlink is on
                    // top, because anchors without an absolute href push nothing. Other end tags,
                    // such as </ul> or </p>, leave the stack alone, and the next helper that needs
                    // a paragraph unwinds it.
                    if (segment.StartsWith("</"))
                    {
                        //End Tag
                        if ((type == "a" && elementStack.Peek() is Hyperlink) || type == "b" || type == "li")
                            elementStack.Pop();
                    }
                    else if (segment.EndsWith("/>"))
                    {
                        // A line break goes into the span on top (a Hyperlink is also a Span) or
                        // else into the current paragraph, at 5pt.
                        if (type == "br")
                        {
                            var lineBreak = new LineBreak()
                            {
                                FontSize = 5                                  
                            };

                            if (elementStack.Peek() is Span)
                            {
                                var span = (Span)elementStack.Peek();
                                span.Inlines.Add(lineBreak);
                            }
                            else
                            {
                                var para = GetParagraph(elementStack);
                                para.Inlines.Add(lineBreak);
                            }                            
                        }
                        else if (type == "img")
                        {
                            //Image
                            var src = GetSRC(segment);
                            // Only an absolute src produces an image. It is shown at natural size
                            // with Stretch.None, inside the hyperlink on top if there is one,
                            // otherwise in the current paragraph.
                            if (src != null)
                            {
                                var image = new Image
                                {
                                    Source = new BitmapImage(src),
                                    Stretch = System.Windows.Media.Stretch.None
                                };

                                var contImage = new InlineUIContainer(image);                                

                                if (elementStack.Peek() is Hyperlink)
                                {
                                    var link = (Hyperlink)elementStack.Peek();
                                    link.Inlines.Add(contImage);
                                }
                                else
                                {
                                    var para = GetParagraph(elementStack);
                                    para.Inlines.Add(contImage);
                                }
                            }
                        }
                    }
                    else if (segment.StartsWith("<!") || segment.StartsWith("\\"))
                    {
                        //Styles & Scripts
                        //Ignore
                    }
                    else
                    {
                        //Start tag
                        switch(type)
                        {
                            // GetSpan reuses any span on top. Inside a hyperlink, the Hyperlink
                            // itself becomes bold and is pushed a second time, and </b> then pops
                            // that extra entry. Outside a span, a new Span is added to the current
                            // paragraph.
                            case "b":
                                var bold = GetSpan(elementStack);
                                elementStack.Push(bold);
                                bold.FontWeight = FontWeights.Bold;
                                break;
                            // Each item gets a new zero-margin paragraph, pushed so the following
                            // text lands in it. </li> pops it, leaving the List on top, so the
                            // next <li> joins the same list.
                            case "li":
                                var list = GetList(elementStack);
                                var listItemParagraph = new Paragraph();
                                listItemParagraph.Margin = new Thickness();
                                var listItem = new ListItem(listItemParagraph);
                                elementStack.Push(listItemParagraph);
                                list.ListItems.Add(listItem);
                                break;
                            // The Hyperlink always goes into a paragraph. If a bold span is on
                            // top, GetParagraph unwinds to the section and starts a new paragraph,
                            // ending the bold. Start tags not listed here, such as p, div or ul,
                            // are ignored and their content flows into the current element.
                            case "a":
                                var linkUri = GetHRef(segment);
                                if (linkUri != null)
                                {
                                    //Hyperlink
                                    var hyperlink = new Hyperlink();
                                    var para = GetParagraph(elementStack);
                                    elementStack.Push(hyperlink);
                                    para.Inlines.Add(hyperlink);
                                    hyperlink.NavigateUri = linkUri;
                                    hyperlink.RequestNavigate += link_RequestNavigate;
                                }
                                break;
                        }
                        
                    }
                }
                else
                {
                    // A text segment beginning with a newline is skipped whole, including any text
                    // after the newline.
                    if (segment.StartsWith("\n")) continue; //Removes some odd spacing that wasn't an  issue before
                    // Each text segment becomes its own 12pt Run in the span or paragraph on top.
                    var run = GetRun(elementStack);
                    run.FontSize = 12;
                    run.Text = CleanString(segment);
                }
            }

            return section;
        }

        #region Element Generators

        /// <summary>
        /// The clicked URI goes to the data service's Open when GetDataService returns a service.
        /// </summary>
        private static void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            DataService service = App.ServiceManager.GetDataService();
            if (service != null)
            {
                service.Open(e.Uri);
            }
        }

        /// <summary>
        /// With no href match, the value is empty, IndexOf returns -1 and Substring(0) keeps it
        /// empty; TryCreate rejects that, so the result is null. Relative URIs are rejected as
        /// well.
        /// </summary>
        private static Uri GetHRef(string inputTag)
        {
            string htmlString = _HREFContentParser.Match(inputTag).Value;
            var uriString = htmlString.Substring(htmlString.IndexOf('"') + 1);

            Uri uri;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri)) 
            {
                return uri;
            }
            return null;
        }
        
        /// <summary>
        /// Same extraction as GetHRef, using the src attribute.
        /// </summary>
        private static Uri GetSRC(string inputTag)
        {
            var htmlString = _SRCContentParser.Match(inputTag).Value;
            var uriString = htmlString.Substring(htmlString.IndexOf('"') + 1);
            Uri uri;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                return uri;
            }
            return null;
        }
        
        /// <summary>
        /// Adds a Run to the span on top (a bold span or a Hyperlink); otherwise it adds the Run to
        /// the current paragraph, creating one if needed.
        /// </summary>
        private static Run GetRun(Stack<TextElement> elementStack)
        {
            var element = elementStack.Peek();
            if (element is Span)
            {
                var run = new Run();
                var span = (Span)element;
                span.Inlines.Add(run);
                return run;
            }
            var para = GetParagraph(elementStack);
            var local = new Run();
            para.Inlines.Add(local);
            return local;
        }

        private static Span GetSpan(Stack<TextElement> elementStack)
        {
            var element = elementStack.Peek();
            var span = element as Span;
            if (span == null)
            { 
                span = new Span();
                var para = GetParagraph(elementStack);
                para.Inlines.Add(span);
            }
            return span;
        }

        /// <summary>
        /// Reuses a paragraph on top. Otherwise it unwinds to the nearest section, appends a
        /// zero-margin paragraph there and pushes it, so content after an unclosed list or span
        /// starts a new paragraph.
        /// </summary>
        private static Paragraph GetParagraph(Stack<TextElement> elementStack)
        {
            var element = elementStack.Peek();
            var para = element as Paragraph;
            if (para == null)
            {
                para = new Paragraph();
                para.Margin = new Thickness();
                var section = GetSection(elementStack);
                elementStack.Push(para);
                section.Blocks.Add(para);
            }
            return para;
        }

        /// <summary>
        /// Reuses a List on top. Otherwise it unwinds to the nearest section and appends a new
        /// zero-margin List, pushed so later &lt;li&gt; tags join it.
        /// </summary>
        private static List GetList(Stack<TextElement> elementStack)
        {
            var element = elementStack.Peek();
            var list = element as List;
            if (list == null)
            {
                list = new List();
                list.Margin = new Thickness();
                var section = GetSection(elementStack);
                elementStack.Push(list);
                section.Blocks.Add(list);
            }
            return list;
        }

        /// <summary>
        /// Pops every element above the nearest Section; with [root section, list, item paragraph]
        /// on the stack, it pops the paragraph and then the list.
        /// </summary>
        private static Section GetSection(Stack<TextElement> elementStack)
        {
            var element = elementStack.Peek();
            var section = element as Section;

            //End all open sections to make this one valid
            while(section == null && elementStack.Count > 0)
            {
                elementStack.Pop();
                element = elementStack.Peek();
                section = element as Section;  
            }

            if (section == null)
            {
                section = new Section();
                elementStack.Push(section);
            }
            return section;
        }


        /// <summary>
        /// Replaces &amp;nbsp; with a space, maps code points 150 and 151 to '-' and 146 to an
        /// apostrophe. A string ending in a tab loses every tab, not only the trailing one. Null
        /// input throws.
        /// </summary>
        public static string CleanString(string inputString)
        {

            if (inputString.Contains("&nbsp;"))
            {
                inputString = inputString.Replace("&nbsp;", " ");
            }

            if (inputString.EndsWith("\t"))
            {
                inputString = inputString.Replace("\t", "");
            }

            char[] charString = inputString.ToCharArray();
            for(int i = 0; i < charString.Length; i++)
            {            
                char character = charString[i];
                if (character == 150 || character == 151)
                {
                    charString[i] = '-';
                }else if (character == 146){
                    charString[i] = '\'';
                }
            }

            
            return new string(charString);
        }
        
        #endregion

        /// <summary>
        /// Each regex match becomes one segment, in source order; text outside any match is
        /// dropped.
        /// </summary>
        public static List<string> GetSegmentsFromLine(string line)
        {
            var segments = new List<string>();
            var matches = _TagParser.Matches(line);
            foreach (Match match in matches)
            {
                segments.Add(match.Value);
            }
            return segments;
        }
    }
}
