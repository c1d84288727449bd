// Stand-in for Sirenix.OdinInspector.TitleAttribute and TitleAlignments: an inspector heading over
// a field. No behaviour here.
using System;

namespace Sirenix.OdinInspector
{
    public enum TitleAlignments
    {
        Left
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        {
        }
    }
}
