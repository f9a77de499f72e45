/*
 * Inspector hint: the method is offered as a button in the inspector, labelled with the given text
 * or with the method's name. It has no effect at run time.
 */
using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field, AllowMultiple = false)]
    public class ShowAsButtonAttribute : Attribute
    {
        public readonly string Label;

        public ShowAsButtonAttribute()
        {
        }

        public ShowAsButtonAttribute(string label)
        {
            Label = label;
        }
    }
}
