// Stand-in for the EasyButtons package's EasyButtons.ButtonAttribute: marks a method to be shown
// as a button in the editor's inspector. There is no inspector here, so it only marks.
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
    }
}
