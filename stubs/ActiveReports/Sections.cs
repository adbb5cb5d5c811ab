// STAND-IN: the sections and controls of the report-engine stand-in (see ActiveReport.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DataDynamics.ActiveReports
{
	/// <summary>A band of the report, printed once, once a page, a group or a record.</summary>
	public abstract class Section
	{
		private string name;
		private readonly ControlCollection controls = new ControlCollection();
		private bool visible = true;
		private NewPage newPage = NewPage.None;

		/// <summary>Raised before the section prints, after its bound controls are filled.</summary>
		public event EventHandler Format;
		public event EventHandler BeforePrint;
		public event EventHandler AfterPrint;

		internal string Name
		{
			get { return name; }
		}

		public ControlCollection Controls
		{
			get { return controls; }
		}

		/// <summary>A section made invisible in Format does not print.</summary>
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>After: the next section other than the page header and footer starts a new page.</summary>
		public NewPage NewPage
		{
			get { return newPage; }
			set { newPage = value; }
		}

		internal void OnFormat()
		{
			if (Format != null)
			{
				Format(this, EventArgs.Empty);
			}
		}

		internal void OnBeforePrint()
		{
			if (BeforePrint != null)
			{
				BeforePrint(this, EventArgs.Empty);
			}
		}

		internal void OnAfterPrint()
		{
			if (AfterPrint != null)
			{
				AfterPrint(this, EventArgs.Empty);
			}
		}

		internal static Section FromLayout(XmlElement element)
		{
			Section section;
			switch (element.GetAttribute("type"))
			{
				case "ReportHeader": section = new ReportHeader(); break;
				case "PageHeader": section = new PageHeader(); break;
				case "GroupHeader": section = new GroupHeader(); break;
				case "Detail": section = new Detail(); break;
				case "GroupFooter": section = new GroupFooter(); break;
				case "PageFooter": section = new PageFooter(); break;
				case "ReportFooter": section = new ReportFooter(); break;
				default: throw new ArgumentException("Unknown section type " + element.GetAttribute("type") + ".");
			}
			section.name = element.GetAttribute("name");
			if (element.HasAttribute("newpage"))
			{
				section.newPage = (NewPage)Enum.Parse(typeof(NewPage), element.GetAttribute("newpage"));
			}
			GroupHeader header = section as GroupHeader;
			if (header != null && element.HasAttribute("field"))
			{
				header.DataField = element.GetAttribute("field");
			}
			GroupFooter footer = section as GroupFooter;
			if (footer != null)
			{
				footer.HeaderName = element.GetAttribute("header");
			}
			foreach (XmlElement control in element.SelectNodes("control"))
			{
				section.controls.Add(ReportControl.FromLayout(control));
			}
			return section;
		}
	}

	public class ReportHeader : Section
	{
	}

	public class PageHeader : Section
	{
	}

	public class GroupHeader : Section
	{
		/// <summary>The field whose change of value starts a new group.</summary>
		internal string DataField;
	}

	public class Detail : Section
	{
	}

	public class GroupFooter : Section
	{
		/// <summary>The name of the group header whose group the footer closes.</summary>
		internal string HeaderName;
	}

	public class PageFooter : Section
	{
	}

	public class ReportFooter : Section
	{
	}

	/// <summary>The report's sections, in print order, found by name.</summary>
	public class SectionCollection : List<Section>
	{
		public Section this[string name]
		{
			get
			{
				Section section = Find(s => s.Name == name);
				if (section == null)
				{
					throw new ArgumentException("The layout has no section named " + name + ".", "name");
				}
				return section;
			}
		}
	}

	/// <summary>A section's controls, in layout order.</summary>
	public class ControlCollection : List<ReportControl>
	{
	}

	/// <summary>Something placed on a section.</summary>
	public abstract class ReportControl
	{
		private string name;
		private bool visible = true;
		/// <summary>The field the control shows; with Summary "group" or "report", the field it sums.</summary>
		internal string DataField;
		internal string Summary;
		internal double Sum;

		internal string Name
		{
			get { return name; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>What the control shows as text; null for a control that shows none.</summary>
		internal virtual string PrintedText
		{
			get { return null; }
		}

		/// <summary>Shows a bound value.</summary>
		internal virtual void Show(object value)
		{
		}

		internal static ReportControl FromLayout(XmlElement element)
		{
			ReportControl control;
			switch (element.GetAttribute("type"))
			{
				case "TextBox": control = new TextBox(); break;
				case "Label": control = new Label(); break;
				case "Line": control = new Line(); break;
				case "Shape": control = new Shape(); break;
				case "Picture": control = new Picture(); break;
				default: throw new ArgumentException("Unknown control type " + element.GetAttribute("type") + ".");
			}
			control.name = element.GetAttribute("name");
			if (element.HasAttribute("field"))
			{
				control.DataField = element.GetAttribute("field");
			}
			if (element.HasAttribute("summary"))
			{
				control.Summary = element.GetAttribute("summary");
			}
			TextBox textBox = control as TextBox;
			if (textBox != null && element.HasAttribute("format"))
			{
				textBox.OutputFormat = element.GetAttribute("format");
			}
			return control;
		}
	}

	/// <summary>Shows a field's value, a sum of a field, or text the report sets.</summary>
	public class TextBox : ReportControl
	{
		private string text = "";
		private object value;
		private string outputFormat;
		private TextAlignment alignment = TextAlignment.Left;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>The value shown; setting it shows it as Text, formatted by OutputFormat.</summary>
		public object Value
		{
			get { return value; }
			set
			{
				IFormattable formattable = value as IFormattable;
				this.value = value;
				if (value == null || value is DBNull)
				{
					text = "";
				}
				else if (!string.IsNullOrEmpty(outputFormat) && formattable != null)
				{
					text = formattable.ToString(outputFormat, CultureInfo.CurrentCulture);
				}
				else
				{
					text = Convert.ToString(value, CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>How a bound value is formatted, as for IFormattable.ToString; empty or null: as it is.</summary>
		public string OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat = value; }
		}

		public TextAlignment Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}

		internal override string PrintedText
		{
			get { return text; }
		}

		internal override void Show(object value)
		{
			Value = value;
		}
	}

	/// <summary>A caption: fixed text, text the report sets, or a field's value.</summary>
	public class Label : ReportControl
	{
		private string text = "";
		private TextAlignment alignment = TextAlignment.Left;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public TextAlignment Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}

		internal override string PrintedText
		{
			get { return text; }
		}

		internal override void Show(object value)
		{
			text = Convert.ToString(value, CultureInfo.CurrentCulture);
		}
	}

	public class Line : ReportControl
	{
	}

	public class Shape : ReportControl
	{
	}

	public class Picture : ReportControl
	{
	}
}
