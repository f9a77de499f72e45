/*
 * Inspector hint: the text is shown in a help box above the field. It has no effect at run time.
 */
using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class HelpBoxAttribute : Attribute
    {
        public readonly string Text;

        public HelpBoxAttribute(string text)
        {
            Text = text;
        }
    }
}
