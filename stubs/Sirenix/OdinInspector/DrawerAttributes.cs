// Stand-in for Sirenix.OdinInspector.PropertyOrderAttribute, PropertyRangeAttribute,
// MinMaxSliderAttribute, ShowInInspectorAttribute and TableMatrixAttribute: inspector drawing
// settings. No behaviour here.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Inspector drawing markers whose constructors drop their arguments, unlike Odin's attributes,
    /// which keep them in public fields such as Order.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyRangeAttribute : Attribute
    {
        public PropertyRangeAttribute(double min, double max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ShowInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TableMatrixAttribute : Attribute
    {
        public string DrawElementMethod;

        public bool HideColumnIndices;

        public bool HideRowIndices;

        public bool SquareCells;

        public int RowHeight;
    }
}
