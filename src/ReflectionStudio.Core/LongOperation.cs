using System;
using System.Windows;
using System.Windows.Input;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows the wait cursor over the application until it is disposed.
    /// </summary>
    public class LongOperation : IDisposable
    {
        public LongOperation(UIElement owner, string message)
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            // Null returns every element to its own cursor, so nested operations all end at the
            // first Dispose.
            Mouse.OverrideCursor = null;
        }
    }
}
