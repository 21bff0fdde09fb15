using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// A screen that the shell hosts as a document: it is set up with the shell's parameters and shown under its Title.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public string Title { get; set; }

        /// <summary>
        /// Does nothing by default. The host calls it once, before it reads Title.
        /// </summary>
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
