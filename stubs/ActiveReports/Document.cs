// STAND-IN: the document the report-engine stand-in (see ActiveReport.cs) produces: not drawn
// pages, but the sections printed on each page with the text and visibility of their controls.
using System.Collections.Generic;
using System.Linq;

namespace DataDynamics.ActiveReports.Document
{
	/// <summary>What a report printed, page by page.</summary>
	public class Document
	{
		private readonly List<Page> pages = new List<Page>();

		public List<Page> Pages
		{
			get { return pages; }
		}

		/// <summary>The sections printed, in print order over all pages.</summary>
		public IEnumerable<PrintedSection> Sections
		{
			get { return pages.SelectMany(page => page.Sections); }
		}
	}

	public class Page
	{
		private readonly int number;
		private readonly List<PrintedSection> sections = new List<PrintedSection>();

		public Page(int number)
		{
			this.number = number;
		}

		public int Number
		{
			get { return number; }
		}

		public List<PrintedSection> Sections
		{
			get { return sections; }
		}
	}

	/// <summary>A section as it printed: its controls' text and visibility at that moment.</summary>
	public class PrintedSection
	{
		private readonly string name;
		private readonly List<PrintedControl> controls;

		public PrintedSection(Section section)
		{
			name = section.Name;
			controls = section.Controls.Select(control => new PrintedControl(control.Name, control.PrintedText, control.Visible)).ToList();
		}

		public string Name
		{
			get { return name; }
		}

		public List<PrintedControl> Controls
		{
			get { return controls; }
		}

		/// <summary>The text the named control printed with.</summary>
		public string this[string controlName]
		{
			get { return controls.Single(control => control.Name == controlName).Text; }
		}
	}

	public class PrintedControl
	{
		private readonly string name;
		private readonly string text;
		private readonly bool visible;

		public PrintedControl(string name, string text, bool visible)
		{
			this.name = name;
			this.text = text;
			this.visible = visible;
		}

		public string Name
		{
			get { return name; }
		}

		public string Text
		{
			get { return text; }
		}

		public bool Visible
		{
			get { return visible; }
		}
	}
}
