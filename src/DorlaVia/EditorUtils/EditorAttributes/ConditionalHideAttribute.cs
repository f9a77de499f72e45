/*
 * Inspector hint: the field is shown only while the named bool field of the same object is true.
 * It has no effect at run time.
 */
using System;

namespace DorlaVia.EditorUtils.EditorAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ConditionalHideAttribute : Attribute
    {
        public readonly string ConditionalSourceField;

        public ConditionalHideAttribute(string conditionalSourceField)
        {
            ConditionalSourceField = conditionalSourceField;
        }
    }
}
