using System;
using SYMETRO.Entities;
using SYMETRO.XMLServices;
using System.Xml.Xsl;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace SYMETRO.Processes
{
    /// <summary>
    /// Util functions for EmployeeProcesses.
    /// </summary>
    public static class ProcessUtilities
    {
        /// <summary>
        /// An empty string tag used in XSLT.
        /// </summary>
        public static string TAG_FOR_EMPTY_STRING = "&#160;";
        
        /// <summary>
        /// A tick &#10003; (appear as TICK);
        /// </summary>
        public static string TAG_FOR_HTML_TICK_STRING = "&#10003;";
        
        /// <summary>
        /// Wrap a long text into a sentence within the line box.
        /// </summary>
        /// <param name="text">the text to wrap</param>
        /// <param name="width">width in number of characters</param>
        /// <returns></returns>
        public static string WordWrap(string text, int width)
        {
			// Splits on Environment.NewLine, wraps each line to at most width characters and ends
			// every output line with a newline, including the last.
			int pos, next;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// Lucidity check
			if (width < 1)
				return text;

			// Parse each line of text
			for (pos = 0; pos < text.Length; pos = next)
			{
				// Find end of line
				int eol = text.IndexOf(Environment.NewLine, pos);

				// The last line has no terminator, so both its end and the next start are set to
				// the text length to stop the loop.
				if (eol == -1)
					next = eol = text.Length;
				else
					next = eol + Environment.NewLine.Length;

				// Copy this line of text, breaking into smaller lines as needed
				if (eol > pos)
				{
					do
					{
						int len = eol - pos;

						// Example: width 10 and "alpha beta gamma" gives "alpha beta", then
						// "gamma", since the space after "beta" marks the break.
						if (len > width)
							len = BreakLine(text, pos, width);

						sb.Append(text, pos, len);
						sb.Append(Environment.NewLine);

						// Trim whitespace following break
						pos += len;

						// Whitespace at the start of the continuation line is dropped, so wrapped
						// lines never begin with a space.
						while (pos < eol && Char.IsWhiteSpace(text[pos]))
							pos++;
					}
					while (eol > pos);
				}
				else sb.Append(Environment.NewLine); // Empty line
			}
			return sb.ToString();

        }// end of public string WordWarp...

        /// <summary>
        /// Seek for white space immediatly before max.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="pos"></param>
        /// <param name="max"></param>
        /// <returns></returns>
		private static int BreakLine(string text, int pos, int max)
		{
			// Find last whitespace in line
			int i = max;

			// Starts at index max, one past the allowed length, so a space right after a full line
			// still counts as a break point; the caller only calls this when more than max
			// characters remain, so the index stays in range.
			while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
				i--;

			// If no whitespace found, break at maximum length
			if (i < 0)
				return max;

			// Find start of whitespace
			while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
				i--;

			// Return length of text before whitespace
			return i + 1;
		}
    }
}
