using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
    /// <summary>
    /// <see cref="AbstractRichTextTemplates"/> for <see cref="FreeSchoolMealLetterTemplate"/>s.
    /// </summary>
    public class FreeSchoolMealLetterTemplates : AbstractRichTextTemplates
    {
        /// <summary>
        /// Create new instance of <see cref="FreeSchoolMealLetterTemplates"/>.
        /// </summary>
        /// <param name="domain"></param>
        public FreeSchoolMealLetterTemplates(InformationDomainEnum domain)
            : base(domain)
        {
        }

        /// <summary>
        /// Adds a rich text template to collection.
        /// </summary>
        /// <param name="richTextTemplate">Rich text template to be added.</param>
        public new int Add(FreeSchoolMealLetterTemplate richTextTemplate)
        {
            // Only FreeSchoolMealLetterTemplate instances can be added through this typed
            // overload, so the collection keeps a single template kind.
            return base.Add(richTextTemplate);
        }
        /// <summary>
        /// Removes a rich text template from collection.
        /// </summary>
        /// <param name="richTextTemplate">Rich text template to be removed.</param>
        public void Remove(FreeSchoolMealLetterTemplate richTextTemplate)
        {
            base.Remove(richTextTemplate);
        }

        /// <summary>
        /// Populates the collection of Free School Meal Letter Templates.
        /// </summary>
        /// <param name="dataTable"></param>
        public override void Populate(DataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }

            // Populate replaces the contents rather than appending, so calling it twice with the
            // same table leaves no duplicates.
            Value.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Each row becomes one template in the collection's own information domain, and
                // row order is kept.
                Add(new FreeSchoolMealLetterTemplate(InformationDomain, dataRow));
            }
        }


        /// <summary>
        /// Assigns a rich text templates to the collection.
        /// </summary>
        /// <param name="those"></param>
        public void Assign(FreeSchoolMealLetterTemplates those)
        {
            if (those == null)
            {
                throw new ArgumentNullException("those");
            }

            // Assign replaces the current contents with copies of the other collection's
            // templates, made in this collection's information domain.
            Value.Clear();

            foreach (FreeSchoolMealLetterTemplate template in those.Value)
            {
                // Each template is copied rather than shared, so later edits to one collection do
                // not show in the other.
                Add(new FreeSchoolMealLetterTemplate(InformationDomain, template));
            }
        }
    }
}
