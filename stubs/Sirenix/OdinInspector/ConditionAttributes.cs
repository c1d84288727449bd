// Stand-in for Sirenix.OdinInspector.ShowIfAttribute and HideIfAttribute: inspector markers that
// name a member (and optionally a value) deciding whether a field is drawn. No behaviour here.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true)
        {
        }

        public ShowIfAttribute(string condition, object optionalValue, bool animate = true)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true)
        {
        }

        public HideIfAttribute(string condition, object optionalValue, bool animate = true)
        {
        }
    }
}
