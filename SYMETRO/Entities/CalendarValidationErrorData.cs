/*
 * Pairs an object with one of its attributes for reporting a calendar validation problem; both are
 * fixed by the constructor and only exposed through read-only properties afterwards.
 */
using System;

namespace SYMETRO.Entities
{
    public class CalendarValidationErrorData
    {
        private object entity;
        private AbstractAttribute attribute;

        public CalendarValidationErrorData(object entity, AbstractAttribute attribute)
        {
            this.entity = entity;
            this.attribute = attribute;
        }

        public object Entity
        {
            get
            {
                return this.entity;
            }
        }

        public AbstractAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
        }
    }
}
