/*
 * Inspector hint: the referenced ScriptableObject is edited inline under the field. It has no
 * effect at run time.
 */
using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ExpandableAttribute : Attribute
    {
    }
}
