/*
 * Builds the data behind the Meals Taken By Codes HTML report, using the base report's
 * "MealTakenCodes" layouts. A caller fills either empMealTypes or StudentMealTypesWithOptions and
 * then calls the matching load method. Each load builds a data/MealCodes document with one
 * MealCode element (code, description, count) per meal type and loads it into reportDocument,
 * replacing whatever was there. Args is exposed publicly but is not read by this class.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using SYMETRO.Entities.DinnerMoney;

namespace SYMETRO.Processes.DinnerMoney
{
    /// <summary>
    /// A class to represent the Meals Taken By Codes report.
    /// </summary>
    public class MealTakenCodes : BaseHtmlReport
    {
        public const string PROCESS_NAME = "DinnerMoney.MealTakenCodes";

        public EmployeeMealTypes  empMealTypes= new EmployeeMealTypes();
        public IList<StudentMealTypeWithOptions> StudentMealTypesWithOptions = new List<StudentMealTypeWithOptions>();
        public XsltArgumentList Args = new XsltArgumentList();

        public MealTakenCodes()
            : base("MealTakenCodes")
        {
        }

  public void LoadEmployeeMealsXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement dataNode = doc.CreateElement("data");
            doc.AppendChild(dataNode);

            XmlElement mealCodes = doc.CreateElement("MealCodes");
            dataNode.AppendChild(mealCodes);

            // An empty collection still produces a MealCodes element, just with no children.
            foreach (EmployeeMealType mealType in empMealTypes)
            {
                XmlElement mealCode = doc.CreateElement("MealCode");

                XmlElement code = doc.CreateElement("code");
                code.InnerText = mealType.Code;
                mealCode.AppendChild(code);

                code = doc.CreateElement("description");
                code.InnerText = mealType.Description;
                mealCode.AppendChild(code);

                code = doc.CreateElement("count");
                code.InnerText = mealType.EmployeeMealCount.ToString();
                mealCode.AppendChild(code);
                

                mealCodes.AppendChild(mealCode);
            }

            // Reloading the serialized document replaces reportDocument's content; GenerateXml
            // later writes the inner XML of the data root.
            reportDocument.LoadXml(doc.InnerXml);
        }

        public void LoadStudentMealsXml() 
        {
            XmlDocument doc = new XmlDocument();
            XmlElement dataNode = doc.CreateElement("data");
            doc.AppendChild(dataNode);

            XmlElement mealCodes = doc.CreateElement("MealCodes");
            dataNode.AppendChild(mealCodes);

            foreach (StudentMealTypeWithOptions mealType in StudentMealTypesWithOptions)
            {
                XmlElement mealCode = doc.CreateElement("MealCode");

                XmlElement code = doc.CreateElement("code");
                // Student codes and descriptions come from GetGridText in two formats rather than
                // from plain fields.
                code.InnerText = mealType.GetGridText(FormatType.CodesOnly);
                mealCode.AppendChild(code);

                code = doc.CreateElement("description");
                // Inactive meal types stay listed but are marked, e.g. "Packed Lunch" becomes
                // "Packed Lunch [Inactive]".
                code.InnerText = mealType.GetGridText(FormatType.DescriptionsOnly) + (!mealType.MealType.Active ? " [Inactive]" : "");
                mealCode.AppendChild(code);

                code = doc.CreateElement("count");
                code.InnerText = mealType.Count.ToString();
                mealCode.AppendChild(code);

                mealCodes.AppendChild(mealCode);
            }

            reportDocument.LoadXml(doc.InnerXml);
        }
    }
}
