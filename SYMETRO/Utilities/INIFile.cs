using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SYMETRO.Utilities {
	/// <summary>
	/// A settings file of [section] headers and key=value lines, read and written whole. A missing
	/// file, section or key reads as an empty string.
	/// </summary>
	public sealed class INIFile {
		private readonly string fileName;

		public INIFile(string fileName) {
			this.fileName = fileName;
		}

		public string Read(string section, string key) {
			List<string> lines = readLines();
			int index = findKey(lines, section, key);
			return index < 0 ? string.Empty : lines[index].Substring(lines[index].IndexOf('=') + 1);
		}

		/// <summary>
		/// Sets the key in the section, adding the section or the key when absent, and writes the
		/// file back.
		/// </summary>
		public void Write(string section, string key, string value) {
			List<string> lines = readLines();
			string line = key + "=" + value;
			int index = findKey(lines, section, key);
			if (index >= 0) {
				lines[index] = line;
			}
			else {
				int sectionIndex = lines.FindIndex(delegate(string text) { return isSection(text, section); });
				if (sectionIndex < 0) {
					lines.Add("[" + section + "]");
					lines.Add(line);
				}
				else {
					int end = sectionIndex + 1;
					while (end < lines.Count && !lines[end].TrimStart().StartsWith("[")) {
						end++;
					}
					lines.Insert(end, line);
				}
			}
			File.WriteAllLines(fileName, lines.ToArray(), Encoding.Default);
		}

		private List<string> readLines() {
			return File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName, Encoding.Default)) : new List<string>();
		}

		private static bool isSection(string line, string section) {
			string text = line.Trim();
			return text.StartsWith("[") && text.EndsWith("]")
				&& string.Compare(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>The index of the key's line within the section, or -1.</summary>
		private static int findKey(List<string> lines, string section, string key) {
			bool inSection = false;
			for (int index = 0; index < lines.Count; index++) {
				string text = lines[index].Trim();
				if (text.StartsWith("[")) {
					inSection = isSection(text, section);
				}
				else if (inSection && text.IndexOf('=') > 0
					&& string.Compare(text.Substring(0, text.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase) == 0) {
					return index;
				}
			}
			return -1;
		}
	}
}
