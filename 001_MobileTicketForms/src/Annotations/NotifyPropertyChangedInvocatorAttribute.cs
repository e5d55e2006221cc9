using System;

namespace MobileTicket.Forms.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument, so
    /// code analysis can check the names passed to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
