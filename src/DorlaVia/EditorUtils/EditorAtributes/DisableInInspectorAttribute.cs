/*
 * Inspector hint: the field is shown in the inspector but cannot be edited there. It has no effect
 * at run time.
 */
using System;

namespace DorlaVia.EditorUtils.EditorAtributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DisableInInspectorAttribute : Attribute
    {
    }
}
