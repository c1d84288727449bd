// Stand-in for Sirenix.OdinInspector.BoxGroupAttribute, FoldoutGroupAttribute and
// TabGroupAttribute: inspector markers that group fields under a name. No behaviour here.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group = "_DefaultBoxGroup", bool showLabel = true, bool centerLabel = false, float order = 0f)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0f)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab)
        {
        }
    }
}
