// STAND-IN: this replaces the commercial report engine (namespaces DataDynamics.ActiveReports and
// DataDynamics.ActiveReports.Document) that part 017's fees reports are built on, which no package
// registry here serves. It is not that engine: it has only the types and members the reports use.
// LoadLayout reads a report's layout from the report's assembly; Run raises the report's events,
// fills the bound controls from Fields and keeps what printed, as text, in Document. It draws,
// measures, exports and prints nothing: a page ends only where a section asks for a new page.
//
// The layout, one embedded XML file a report, holds the sections in print order (ReportHeader,
// PageHeader, the group headers outermost first, Detail, the group footers innermost first,
// PageFooter, ReportFooter) and in each its controls in the order the report indexes them:
//   <report>
//     <section name="GroupHeader1" type="GroupHeader" field="bill_id">
//       <control name="textBoxPayer" type="TextBox" field="payer" />
//     </section>
//     <section name="GroupFooter1" type="GroupFooter" header="GroupHeader1">
//       <control name="textBoxTotal" type="TextBox" field="amount" summary="group" />
//     </section>
//   </report>
// A group header's field starts a new group when its value changes (and every group inside it
// starts again); a group footer closes the group of the header it names. A control's field is the
// field whose value it shows (a text box formats it by "format" where given); with
// summary="group" it shows the sum of that field over the records of its footer's group so far,
// with summary="report" over the report so far.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A report: its layout's sections, the fields the report fills record by record, and the
	/// document the last Run produced.
	/// </summary>
	public class ActiveReport
	{
		public delegate void FetchEventHandler(object sender, FetchEventArgs eArgs);

		/// <summary>FetchData's arguments: a handler sets EOF false when it has filled a record.</summary>
		public class FetchEventArgs : EventArgs
		{
			private bool eof = true;

			public bool EOF
			{
				get { return eof; }
				set { eof = value; }
			}
		}

		private readonly FieldCollection fields = new FieldCollection();
		private readonly SectionCollection sections = new SectionCollection();
		private global::DataDynamics.ActiveReports.Document.Document document = new global::DataDynamics.ActiveReports.Document.Document();
		private global::DataDynamics.ActiveReports.Document.Page page;
		private bool pageBreakPending;
		private string dataMember;
		private int maxPages;

		public event EventHandler ReportStart;
		public event EventHandler DataInitialize;
		public event FetchEventHandler FetchData;
		public event EventHandler ReportEnd;

		public FieldCollection Fields
		{
			get { return fields; }
		}

		public SectionCollection Sections
		{
			get { return sections; }
		}

		/// <summary>What the last Run printed.</summary>
		public global::DataDynamics.ActiveReports.Document.Document Document
		{
			get { return document; }
		}

		/// <summary>The number of the page being printed; after a run, the number of pages printed.</summary>
		public int PageNumber
		{
			get { return page == null ? 0 : page.Number; }
		}

		/// <summary>The most pages a run may print. The stand-in keeps the value; it cuts no run short.</summary>
		public int MaxPages
		{
			get { return maxPages; }
			set { maxPages = value; }
		}

		/// <summary>The table of the data source the report reads; the reports fill their records themselves.</summary>
		public string DataMember
		{
			get { return dataMember; }
			set { dataMember = value; }
		}

		/// <summary>Reads the layout resource of that name from the type's assembly.</summary>
		public void LoadLayout(Type type, string resourceName)
		{
			XmlDocument layout = new XmlDocument();
			using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null)
				{
					throw new ArgumentException("The assembly " + type.Assembly.GetName().Name + " holds no layout named " + resourceName + ".", "resourceName");
				}
				layout.Load(stream);
			}
			sections.Clear();
			foreach (XmlElement element in layout.DocumentElement.SelectNodes("section"))
			{
				sections.Add(Section.FromLayout(element));
			}
		}

		/// <summary>
		/// Runs the report: ReportStart, DataInitialize, then FetchData until it leaves EOF set,
		/// printing the group footers and headers whose group ends or starts and the Detail for
		/// each record, the page header and footer on each page (the first record is fetched
		/// before the first page starts, so headers show it), the report header and footer once,
		/// and ReportEnd.
		/// </summary>
		public void Run()
		{
			document = new global::DataDynamics.ActiveReports.Document.Document();
			page = null;
			pageBreakPending = false;
			List<GroupHeader> headers = sections.OfType<GroupHeader>().ToList();
			List<GroupFooter> footers = headers.Select(header => sections.OfType<GroupFooter>().FirstOrDefault(footer => footer.HeaderName == header.Name)).ToList();

			if (ReportStart != null)
			{
				ReportStart(this, EventArgs.Empty);
			}
			if (DataInitialize != null)
			{
				DataInitialize(this, EventArgs.Empty);
			}
			bool fetched = Fetch();
			StartPage();
			object[] last = null;
			while (fetched)
			{
				int opened = 0;
				if (last != null)
				{
					object[] current = fields.Values();
					opened = headers.FindIndex(header => header.DataField != null && GroupKey(header, last) != GroupKey(header, current));
					if (opened >= 0)
					{
						fields.SetValues(last);
						for (int i = headers.Count - 1; i >= opened; i--)
						{
							Print(footers[i]);
						}
						fields.SetValues(current);
					}
				}
				if (opened >= 0)
				{
					for (int i = opened; i < headers.Count; i++)
					{
						ResetSums(headers[i]);
						ResetSums(footers[i]);
						Print(headers[i]);
					}
				}
				AddToSums();
				Print(sections.OfType<Detail>().FirstOrDefault());
				last = fields.Values();
				fetched = Fetch();
			}
			if (last != null)
			{
				fields.SetValues(last);
				for (int i = headers.Count - 1; i >= 0; i--)
				{
					Print(footers[i]);
				}
			}
			Print(sections.OfType<ReportFooter>().FirstOrDefault());
			Print(sections.OfType<PageFooter>().FirstOrDefault());
			if (ReportEnd != null)
			{
				ReportEnd(this, EventArgs.Empty);
			}
		}

		/// <summary>Raises FetchData; true when the handler filled a record.</summary>
		private bool Fetch()
		{
			FetchEventArgs fetch = new FetchEventArgs();
			if (FetchData != null)
			{
				FetchData(this, fetch);
			}
			return !fetch.EOF;
		}

		private string GroupKey(GroupHeader header, object[] values)
		{
			int index = fields.IndexOf(header.DataField);
			return index < 0 ? null : Convert.ToString(values[index], CultureInfo.InvariantCulture);
		}

		private void StartPage()
		{
			page = new global::DataDynamics.ActiveReports.Document.Page(document.Pages.Count + 1);
			document.Pages.Add(page);
			pageBreakPending = false;
			if (page.Number == 1)
			{
				Print(sections.OfType<ReportHeader>().FirstOrDefault());
			}
			Print(sections.OfType<PageHeader>().FirstOrDefault());
		}

		/// <summary>Binds, formats and prints a section, breaking the page first where one is due.</summary>
		private void Print(Section section)
		{
			if (section == null)
			{
				return;
			}
			foreach (ReportControl control in section.Controls)
			{
				if (control.Summary != null)
				{
					control.Show(control.Sum);
				}
				else if (control.DataField != null && fields.Contains(control.DataField))
				{
					control.Show(fields[control.DataField].Value);
				}
			}
			section.OnFormat();
			if (!section.Visible)
			{
				return;
			}
			if (pageBreakPending && !(section is PageHeader) && !(section is PageFooter))
			{
				Print(sections.OfType<PageFooter>().FirstOrDefault());
				StartPage();
			}
			section.OnBeforePrint();
			page.Sections.Add(new global::DataDynamics.ActiveReports.Document.PrintedSection(section));
			section.OnAfterPrint();
			if (section.NewPage == NewPage.After)
			{
				pageBreakPending = true;
			}
		}

		private void ResetSums(Section section)
		{
			if (section != null)
			{
				foreach (ReportControl control in section.Controls)
				{
					if (control.Summary == "group")
					{
						control.Sum = 0;
					}
				}
			}
		}

		private void AddToSums()
		{
			foreach (Section section in sections)
			{
				foreach (ReportControl control in section.Controls.Where(c => c.Summary != null && c.DataField != null && fields.Contains(c.DataField)))
				{
					double value;
					if (double.TryParse(Convert.ToString(fields[control.DataField].Value, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out value))
					{
						control.Sum += value;
					}
				}
			}
		}
	}

	/// <summary>A named value the report sets for the record being printed.</summary>
	public class Field
	{
		private readonly string name;
		private object value;

		internal Field(string name)
		{
			this.name = name;
		}

		internal string Name
		{
			get { return name; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}

	/// <summary>The report's fields, found by name whatever its case.</summary>
	public class FieldCollection
	{
		private readonly List<Field> list = new List<Field>();

		public Field this[string name]
		{
			get
			{
				int index = IndexOf(name);
				if (index < 0)
				{
					throw new ArgumentException("The report has no field named " + name + ".", "name");
				}
				return list[index];
			}
		}

		public Field Add(string name)
		{
			Field field = new Field(name);
			list.Add(field);
			return field;
		}

		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		internal int IndexOf(string name)
		{
			return list.FindIndex(field => string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		internal object[] Values()
		{
			return list.Select(field => field.Value).ToArray();
		}

		internal void SetValues(object[] values)
		{
			for (int i = 0; i < values.Length && i < list.Count; i++)
			{
				list[i].Value = values[i];
			}
		}
	}

	public enum NewPage
	{
		None,
		After
	}

	public enum TextAlignment
	{
		Left
	}
}
