/*
 * RtfLetter holds an RTF document as a string and builds output letters from it by filling named
 * sections with tag values. The usual order of calls is: construct (which reads the \ansicpg code
 * page), optionally ReplaceTags on the whole document, ParseSections to locate each
 * `<SectionXStart>`…`<SectionXEnd>` block, FillValues with output parts, then OutputString or
 * OutputBytes. A SingleOutputPage fills a section's table by repeating its template row once per
 * Tags. A MultipleOutputPages fills a section once per page, keyed by the person id held in the
 * first tag. Fragments build up across FillValues calls and are wrapped between the before and
 * after text captured by ParseSections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// Maintains an underlying <c>string</c> to represent a given RTF letter document, and the outputting of it with fragments (<see cref="Section"/>s) filled and/or repeated.
    /// </summary>
    [DebuggerDisplay("Sections={sections.Count}")]
    public class RtfLetter
    {
        /// <summary>
        /// Base type that FillValues tells apart by type test; any other subclass passed to
        /// FillValues produces no output.
        /// </summary>
        public abstract class OutputPart
        {
            protected OutputPart() { }
        }

        /// <summary>
        /// Encapsulates input output details for a single output page.
        /// A single output page can use multiple rows of output data.
        /// </summary>
        [DebuggerDisplay("SectionName={sectionName}, Count={data.Count}")]
        public class SingleOutputPage : OutputPart
        {
            /// <summary>
            /// Name of the Section whose table template row is repeated once for each entry in
            /// rows.
            /// </summary>
            private string sectionName;
            private List<Tags> rows;

            public SingleOutputPage(string sectionName)
            {
                this.sectionName = sectionName;
                this.rows = new List<Tags>();
            }

            /// <summary>
            /// Keeps the given list itself rather than a copy, so later changes to that list are
            /// seen when FillValues runs.
            /// </summary>
            public SingleOutputPage(string sectionName, List<Tags> rows)
            {
                this.sectionName = sectionName;
                this.rows = rows;
            }

            public string SectionName { get { return sectionName; } }
            public List<Tags> Rows { get { return rows; } set { rows = value; } }

            public void Add(Tags tags)
            {
                rows.Add(tags);
            }
        }

        /// <summary>
        /// Encapsulates input output details for multiple output pages.
        /// Multiple output pages use a Section per output page.
        /// The first <c>Tag</c> must contain the Person Id.
        /// </summary>
        [DebuggerDisplay("Count={data.Count}")]
        public class MultipleOutputPages : OutputPart
        {
            private List<MultipleOutputPage> pages;

            public MultipleOutputPages()
            {
                this.pages = new List<MultipleOutputPage>();
            }

            public MultipleOutputPages(List<MultipleOutputPage> pages)
            {
                this.pages = pages;
            }

            public List<MultipleOutputPage> Pages { get { return pages; } set { pages = value; } }

            /// <summary>
            /// Returns the new page so the caller can add its tags; the first tag added must carry
            /// the person id.
            /// </summary>
            public MultipleOutputPage AddPage(string sectionName)
            {
                MultipleOutputPage page = new MultipleOutputPage(sectionName);
                pages.Add(page);
                return page;
            }

            public MultipleOutputPage AddPage(string sectionName, Tags tags)
            {
                MultipleOutputPage page = new MultipleOutputPage(sectionName, tags);
                pages.Add(page);
                return page;
            }
        }

        /// <summary>
        /// Encapsulates input output details for one page of multiple output pages.
        /// </summary>
        [DebuggerDisplay("SectionName={sectionName}")]
        public class MultipleOutputPage
        {
            private string sectionName;
            /// <summary>
            /// FillValues parses the first tag's Value as an int person id, so this list must not
            /// be empty and must start with that id.
            /// </summary>
            private Tags tags;

            public MultipleOutputPage(string sectionName)
            {
                this.sectionName = sectionName;
                this.tags = new Tags();
            }

            public MultipleOutputPage(string sectionName, Tags tags)
            {
                this.sectionName = sectionName;
                this.tags = tags;
            }

            public string SectionName { get { return sectionName; } }

            public Tags Tags { get { return tags; } set { tags = value; } }
        }

        [DebuggerDisplay("Count={Count}")]
        public class Sections : List<Section>
        {
            /// <summary>
            /// Only sections found exactly once with well-formed tags are kept; absent or invalid
            /// ones have Present false and are dropped here.
            /// </summary>
            public Sections(IEnumerable<string> sectionNames, RtfLetter rtfLetter)
            {
                Section section;
                foreach (string sectionName in sectionNames)
                {
                    section = new Section(sectionName, rtfLetter.Document);
                    if (section.Present)
                    {
                        Add(section);
                    }
                }
                // Sorting by start position keeps tagPositions in ascending order, so the Find
                // below returns the nearest tag after a \pard.
                Sort(delegate(Section s1, Section s2) { return s1.StartTagOuterPosition.CompareTo(s2.StartTagOuterPosition); });

                string preamble;
                int preambleEndTagPosition;
                string templateChild;
                {
                    // Holds the start and inner end positions of the sections handled so far,
                    // including the current one.
                    List<int> tagPositions = new List<int>(this.Count * 2);
                    foreach (Section s in this)
                    {
                        tagPositions.Add(s.StartTagOuterPosition);
                        tagPositions.Add(s.EndTagInnerPosition);

                        preamble = string.Empty;
                        // The last paragraph reset before the start tag begins the preamble, so
                        // each filled copy starts with the paragraph settings in force at the tag.
                        int preambleStartPosition = rtfLetter.Document.Substring(0, s.StartTagOuterPosition).LastIndexOf("\\pard");
                        if (preambleStartPosition != -1)
                        {
                            // The preamble stops at the first section tag after that \pard, so no
                            // tag text is copied. The current section's start tag always
                            // qualifies, so a match is always found.
                            preambleEndTagPosition = tagPositions.Find(delegate(int tagPosition) { return preambleStartPosition < tagPosition; });
                            if (preambleEndTagPosition > preambleStartPosition)
                            {
                                // Example: for "\pard\b <SectionAStart>Hi<SectionAEnd>", the
                                // preamble is "\pard\b " and the template becomes "\pard\b Hi".
                                preamble = rtfLetter.Document.Substring(preambleStartPosition, preambleEndTagPosition - preambleStartPosition);
                            }
                        }

                        templateChild = rtfLetter.Document.Substring(s.StartTagInnerPosition, s.EndTagInnerPosition - s.StartTagInnerPosition);
                        s.Template = preamble + templateChild;
                    }
                }
            }
        }

        [DebuggerDisplay("Name={name}, Present={present}, Valid={Valid()}")]
        public class Section
        {
            private string name;
            private string startTag;
            private string endTag;
            private string template;
            private int startTagOuterPosition;
            private int startTagInnerPosition;
            private int endTagInnerPosition;
            private int endTagOuterPosition;
            private bool present;
            private Table table;

            public ValidationErrors ValidationErrors = new ValidationErrors();

            /// <summary>
            /// Outer positions include the tag text and inner positions exclude it. For
            /// "ab&lt;SectionXStart&gt;cd&lt;SectionXEnd&gt;", the outer start is 2, the inner
            /// start is 17, the inner end is 19 and the outer end is 32.
            /// </summary>
            public Section(string name, string text)
            {
                this.name = name;
                startTag = AsStartTag(name);
                endTag = AsEndTag(name);

                ValidationErrors.Clear();

                {
                    int startCount;
                    // Matches reports the last occurrence and a count. Position 0 is ambiguous
                    // without the count, so the checks below test the counts first.
                    Utilities.Matches(text, startTag, out startCount, out startTagOuterPosition);

                    int endCount;
                    Utilities.Matches(text, endTag, out endCount, out endTagInnerPosition);

                    if (startCount > 1)
                    {
                        ValidationErrors.Add(new ValidationError("Multiple '" + startTag + "' elements found"));
                    }
                    else if (endCount > 1)
                    {
                        ValidationErrors.Add(new ValidationError("Multiple '" + endTag + "' elements found"));
                    }
                    else if (startCount != endCount)
                    {
                        ValidationErrors.Add(new ValidationError("Mismatched '<Section" + this.name + "> elements found"));
                    }
                    else if (startTagOuterPosition > endTagInnerPosition)
                    {
                        ValidationErrors.Add(new ValidationError("'" + startTag + "' found after '" + endTag + "'"));
                    }
                    else
                    {
                        // Reached both when each tag occurs once and when neither occurs (both
                        // counts 0, both positions 0). Only the first case sets present.
                        startTagInnerPosition = startTagOuterPosition + startTag.Length;
                        endTagOuterPosition = endTagInnerPosition + endTag.Length;
                        present = startCount == 1;
                    }
                }
            }

            public string Name { get { return name; } }

            public string Template { get { return template; } set { template = value; } }

            public int StartTagOuterPosition { get { return startTagOuterPosition; } }

            public int StartTagInnerPosition { get { return startTagInnerPosition; } }

            public int EndTagInnerPosition { get { return endTagInnerPosition; } }

            public int EndTagOuterPosition { get { return endTagOuterPosition; } }

            public bool Present { get { return present; } }

            public static string AsStartTag(string name)
            {
                return "<Section" + name + "Start>";
            }

            public static string AsEndTag(string name)
            {
                return "<Section" + name + "End>";
            }

            /// <summary>
            /// A new Table is parsed from the template on every call, so earlier fills leave no
            /// rows behind. When the table is invalid, the errors are recorded and an empty string
            /// is returned, which FillValues still adds as a page.
            /// </summary>
            public string FillTable(List<Tags> rowsTags)
            {
                this.table = new Table(template);
                if (!this.table.Valid())
                {
                    ValidationErrors.Add(this.table.ValidationErrors);
                    return string.Empty;
                }
                this.table.RepeatRows(rowsTags);
                return this.table.Output();
            }

            /// <summary>
            /// Plain tag replacement over the whole template, with no row repeating.
            /// </summary>
            public string Fill(Tags tags)
            {
                return tags.Apply(template);
            }

            public bool Valid()
            {
                return ValidationErrors.Count == 0;
            }
        }

        [DebuggerDisplay("BodyRows={bodyRows.Count}, Valid={Valid()}")]
        public class Table
        {
            /// <summary>
            /// RTF row definition and row end control words. "\row" does not match inside "\trowd"
            /// because the backslash there is followed by 't'.
            /// </summary>
            private const string startTag = "\\trowd";
            private const string endTag = "\\row";

            private string before;
            private string after;
            private string headerRow;
            private string templateRow;
            private List<string> bodyRows = new List<string>();
            private List<string> footerRows = new List<string>();

            public ValidationErrors ValidationErrors = new ValidationErrors();

            /// <summary>
            /// The i-th start tag is paired with the i-th end tag. With one row, that row is the
            /// template. With two or more, the first is the header, the second is the template and
            /// the rest are footers. Text lying between rows is not kept in the output.
            /// </summary>
            public Table(string content)
            {
                ValidationErrors.Clear();

                List<int> startTagPositions;
                Utilities.Matches(content, startTag, out startTagPositions);

                List<int> endTagPositions;
                Utilities.Matches(content, endTag, out endTagPositions);

                if (startTagPositions.Count != endTagPositions.Count)
                {
                    ValidationErrors.Add(new ValidationError("Mismatched row start and end tags found"));
                    return;
                }

                if (startTagPositions.Count == 0)
                {
                    // No rows: the whole content passes through unchanged, and templateRow stays
                    // null, so RepeatRows adds nothing.
                    before = content;
                    after = string.Empty;
                    return;      // There's no table.
                }

                List<string> rows = new List<string>(startTagPositions.Count);
                for (int i = 0; i < startTagPositions.Count; i++)
                {
                    int startTagPosition = startTagPositions[i];
                    int endTagPosition = endTagPositions[i];

                    if (startTagPosition > endTagPosition)
                    {
                        ValidationErrors.Add(new ValidationError("Row start tag found after row end tag"));
                        return;
                    }
                    rows.Add(content.Substring(startTagPosition, endTagPosition - startTagPosition + endTag.Length));
                }

                if (rows.Count == 1)
                {
                    templateRow = rows[0];
                }
                else
                {
                    headerRow = rows[0];
                    templateRow = rows[1];
                    if (rows.Count > 2)
                    {
                        // Example: four rows give a header, a template and two footers. Filled
                        // with three Tags, the output is before, header, three body rows, two
                        // footers, after.
                        footerRows = rows.GetRange(2, rows.Count - 2);
                    }
                }

                before = content.Substring(0, startTagPositions[0]);
                after = content.Substring(endTagPositions[endTagPositions.Count - 1] + endTag.Length);
            }

            /// <summary>
            /// Clears first, so a second call replaces the body rows rather than appending to them.
            /// An empty list leaves only the header and footers.
            /// </summary>
            public void RepeatRows(List<Tags> rowsTags)
            {
                bodyRows.Clear();
                if (templateRow != null)
                {
                    foreach (Tags rowTags in rowsTags)
                    {
                        bodyRows.Add(rowTags.Apply(templateRow));
                    }
                }
            }

            public string Output()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(before);
                if (headerRow != null)
                {
                    sb.Append(headerRow);
                }
                foreach (string s in bodyRows)
                {
                    sb.Append(s);
                }
                foreach (string s in footerRows)
                {
                    sb.Append(s);
                }
                sb.Append(after);
                return sb.ToString();
            }

            public bool Valid()
            {
                return ValidationErrors.Count == 0;
            }
        }

        public static class Utilities
        {
            /// <summary>
            /// Counts non-overlapping occurrences, continuing each search past the previous match,
            /// and keeps the position of the last one, or 0 when none is found.
            /// </summary>
            public static void Matches(string text, string pattern, out int count, out int position)
            {
                count = 0;
                position = 0;
                int index = 0;
                while ((index = text.IndexOf(pattern, index)) != -1)
                {
                    position = index;
                    index += pattern.Length;
                    count++;
                }
            }

            /// <summary>
            /// Collects the start index of every non-overlapping occurrence in ascending order.
            /// </summary>
            public static void Matches(string text, string pattern, out List<int> positions)
            {
                positions = new List<int>();
                int index = 0;
                while ((index = text.IndexOf(pattern, index)) != -1)
                {
                    positions.Add(index);
                    index += pattern.Length;
                }
            }
        }

        [DebuggerDisplay("Count={Count}")]
        public class Tags : List<Tag>
        {
            /// <summary>
            /// The Tag constructor wraps the key in angle brackets and escapes the value for RTF.
            /// </summary>
            public void Add(string key, string value)
            {
                Add(new Tag(key, value));
            }

            /// <summary>
            /// A missing node gives an empty replacement, so the tag is still removed from the
            /// text.
            /// </summary>
            public void Add(string key, System.Xml.XmlNode xmlNode)
            {
                if (xmlNode != null)
                {
                    Add(key, xmlNode.Value);
                }
                else
                {
                    Add(key, string.Empty);
                }
            }

            /// <summary>
            /// Tags are applied in list order, each to the result of the last. Escaped values
            /// cannot contain '&lt;', so an inserted value never forms a key that a later tag would
            /// replace.
            /// </summary>
            public string Apply(string text)
            {
                foreach (Tag tag in this)
                {
                    text = replace(text, tag.Key, tag.Value);
                }
                return text;
            }

            /// <summary>
            /// Case-insensitive replace: matches are searched in lowercased copies and copied from
            /// the original text. This assumes ToLower keeps the string length.
            /// </summary>
            static string replace(string text, string oldValue, string newValue)
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                if (oldValue == null)
                {
                    throw new ArgumentNullException("oldValue");
                }
                if (newValue == null)
                {
                    throw new ArgumentNullException("newValue");
                }
                if (oldValue.Length == 0)
                {
                    throw new ArgumentException("The string to be replaced cannot be empty", "oldValue");
                }
                int startIndex = 0;
                int last = 0;
                int index = 0;
                string lowerText = text.ToLower();
                string lowerOldValue = oldValue.ToLower();
                // Upper bound on growth: at most text.Length / oldValue.Length matches fit.
                // Example: 20 chars, key length 6, value length 10 gives 3 × 4 = 12 extra slots, a
                // buffer of 32. A shorter value needs no extra room.
                int delta = Math.Max(0, (text.Length / oldValue.Length) * (newValue.Length - oldValue.Length));
                char[] chars = new char[text.Length + delta];
                while ((index = lowerText.IndexOf(lowerOldValue, last)) != -1)
                {
                    for (int i = last; i < index; i++)
                    {
                        chars[startIndex++] = text[i];
                    }
                    for (int i = 0; i < newValue.Length; i++)
                    {
                        chars[startIndex++] = newValue[i];
                    }
                    last = index + oldValue.Length;
                }
                // last stays 0 only when nothing matched, since any match moves it to at least
                // oldValue.Length; the original string is then returned.
                if (last == 0)
                {
                    return text;
                }
                for (int i = last; i < text.Length; i++)
                {
                    chars[startIndex++] = text[i];
                }
                return new string(chars, 0, startIndex);
            }

            /// <summary>
            /// Lets key/value lists and dictionaries be passed where Tags is expected. Each pair
            /// goes through the Tag conversion, so keys are bracketed and values escaped.
            /// </summary>
            public static implicit operator Tags(List<KeyValuePair<string, string>> kvs)
            {
                return convert(kvs);
            }

            public static implicit operator Tags(Dictionary<string, string> kvs)
            {
                return convert(kvs);
            }

            static Tags convert(IEnumerable<KeyValuePair<string, string>> kvs)
            {
                Tags tags = new Tags();
                foreach (KeyValuePair<string, string> kv in kvs)
                {
                    // Uses the implicit KeyValuePair-to-Tag conversion, which throws on a null key
                    // or value.
                    tags.Add(kv);
                }
                return tags;
            }
        }

        [DebuggerDisplay("Key={Key}, Value={Value}")]
        public struct Tag
        {
            /// <summary>
            /// Key is stored already bracketed, for example "&lt;Name&gt;", and Value already
            /// RTF-escaped, so Apply uses both directly.
            /// </summary>
            public readonly string Key;
            public readonly string Value;

            public Tag(string key, string value)
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                Key = AsTag(key);
                Value = asValue(value);
            }

            public static string AsTag(string name)
            {
                return "<" + name + ">";
            }

            static string asValue(string text)
            {
                // Backslashes are doubled first so that the backslashes added by the later
                // replacements are not doubled again. Example: "a{b" becomes "a\{b", and a newline
                // becomes "\par ".
                return text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}").Replace("<", "\\'3c").Replace("\n", "\\par ");
            }

            public static implicit operator Tag(KeyValuePair<string, string> kv)
            {
                return new Tag(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// The document may be rewritten by ReplaceTags. Sections, before and after are taken from
        /// it when ParseSections runs.
        /// </summary>
        private string document;
        private Sections sections;
        private int ansiCodePage;
        private string before = string.Empty;
        /// <summary>
        /// Keyed by person id; adding the same id twice makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, string> multipleOutputPageFragments = new Dictionary<int, string>();
        private List<string> singleOutputPageFragments = new List<string>();
        private string after = string.Empty;

        /// <summary>
        /// Captures the digits after \ansicpg, for example "\ansicpg1252" gives 1252, which is used
        /// as the output code page.
        /// </summary>
        static Regex ansiCodePageRegex = new Regex("\\\\ansicpg(?<codePage>[0-9]+)", RegexOptions.ExplicitCapture);

        public RtfLetter(string document)
        {
            this.document = document;

            Match match = ansiCodePageRegex.Match(document);
            if (match.Success)
            {
                // ansiCodePage stays 0 when the control word is absent or its digits do not parse.
                int.TryParse(match.Groups["codePage"].Value, out ansiCodePage);
            }
        }

        public string Document { get { return document; } }

        public string OutputString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(before);
            int i = 0;
            // Single-page fragments come first, then per-person fragments in dictionary
            // enumeration order. Union yields each distinct string once, so identical fragments
            // produce one page.
            foreach (string s in this.singleOutputPageFragments.Union(this.multipleOutputPageFragments.Values))
            {
                if (i++ > 0)
                {
                    // A page break goes between fragments, not before the first. Three fragments
                    // give before, f1, \page f2, \page f3, after.
                    sb.Append("\\page ");
                }
                sb.Append(s);
            }
            sb.Append(after);

            return sb.ToString();
        }

        public string OutputString(int personId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(before);
            // Throws KeyNotFoundException when no page was filled for that person id.
            sb.Append(this.multipleOutputPageFragments[personId]);
            sb.Append(after);
            return sb.ToString();
        }

        public byte[] OutputBytes()
        {
            Encoding latin1Encoding;
            try
            {
                // Falls back to Cache.Latin1Encoding when the code page is 0 or unknown to the
                // platform and GetEncoding throws.
                latin1Encoding = Encoding.GetEncoding(this.ansiCodePage);
            }
            catch
            {
                latin1Encoding = Cache.Latin1Encoding;
            }
            // Converts the UTF-16 output string into the document's code page bytes, so the file
            // matches the declared \ansicpg.
            return Encoding.Convert(Encoding.Unicode, latin1Encoding, Encoding.Unicode.GetBytes(this.OutputString()));
        }

        public Dictionary<int, byte[]> OutputBytesPerLetter()
        {
            Encoding latin1Encoding;
            try
            {
                latin1Encoding = Encoding.GetEncoding(this.ansiCodePage);
            }
            catch
            {
                latin1Encoding = Cache.Latin1Encoding;
            }

            // One separate complete document per person id, each with its own copy of before and
            // after.
            Dictionary<int, byte[]> bytes = new Dictionary<int, byte[]>();
            foreach(KeyValuePair<int, string> kv in this.multipleOutputPageFragments)
            {
                bytes.Add(kv.Key, Encoding.Convert(Encoding.Unicode, latin1Encoding, Encoding.Unicode.GetBytes(this.OutputString(kv.Key))));
            }
            return bytes;
        }

        /// <summary>
        /// Must run before FillValues, which otherwise finds no sections. ReplaceTags calls made
        /// after this point change the document but not the templates or the before and after text
        /// already taken.
        /// </summary>
        public void ParseSections(IEnumerable<string> sectionNames)
        {
            this.sections = new Sections(sectionNames, this);
            if (this.sections.Count > 0)
            {
                // The header runs up to the first \pard in the document. When any section is
                // present, a \pard must exist, or IndexOf returns -1 and Substring throws.
                before = this.document.Substring(0, this.document.IndexOf("\\pard"));
                // The trailing text starts after the end tag of the section that starts last,
                // since the sections are sorted by start position.
                after = this.document.Substring(this.sections[this.sections.Count - 1].EndTagOuterPosition);
            }
            else
            {
                // With no sections, the whole document is the prefix and after stays empty, so the
                // output is the document itself.
                before = this.document;
            }
        }

        public void ReplaceTags(Tags tags)
        {
            this.document = tags.Apply(this.document);
        }

        public void FillValues(IEnumerable<OutputPart> outputParts)
        {
            foreach (OutputPart outputPart in outputParts)
            {
                SingleOutputPage singlePage = outputPart as SingleOutputPage;
                if (singlePage != null)
                {
                    Section section = getSection(singlePage.SectionName);
                    if (section != null)
                    {
                        // Table rows are repeated once per entry in Rows, and the whole filled
                        // section becomes one page.
                        string pageOutput = section.FillTable(singlePage.Rows);
                        this.singleOutputPageFragments.Add(pageOutput);
                    }
                }
                else
                {
                    MultipleOutputPages multiplePages = outputPart as MultipleOutputPages;
                    if (multiplePages != null)
                    {
                        foreach (MultipleOutputPage page in multiplePages.Pages)
                        {
                            Section section = getSection(page.SectionName);
                            if (section != null)
                            {
                                string pageOutput = section.Fill(page.Tags);
                                // int.Parse throws when the first tag's value is not an integer,
                                // and duplicate person ids make the Add below throw.
                                int personId = int.Parse(page.Tags[0].Value);
                                this.multipleOutputPageFragments.Add(personId, pageOutput);
                            }
                        }
                    }
                }
            }
        }

        private Section getSection(string name)
        {
            // Returns null before ParseSections or when no kept section has that name. Names are
            // compared exactly, including case.
            return this.sections == null ? null : this.sections.Find(delegate(Section s) { return s.Name == name; });
        }
    }
}
