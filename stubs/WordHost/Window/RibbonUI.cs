// Stand-in for Office's ribbon objects: the IRibbonUI handed to the add-in's onLoad callback and the IRibbonControl its callbacks receive.
using System;
using Microsoft.Office.Core;

namespace WordHost.Shell
{
    /// <summary>
    /// Invalidate and ActivateTab only tell the window, which reads the controls again (any thread
    /// may call in).
    /// </summary>
    public class RibbonUI : IRibbonUI
    {
        /// <summary>
        /// Raised with the control's id, or null when every control is to be read again.
        /// </summary>
        public event EventHandler<string> Invalidated;

        public event EventHandler<string> TabActivated;

        public void Invalidate()
        {
            Invalidated?.Invoke(this, null);
        }

        public void InvalidateControl(string ControlID)
        {
            Invalidated?.Invoke(this, ControlID);
        }

        public void ActivateTab(string ControlID)
        {
            TabActivated?.Invoke(this, ControlID);
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, string tag, object context)
        {
            Id = id;
            Tag = tag;
            Context = context;
        }

        public string Id { get; }

        public object Context { get; }

        public string Tag { get; }
    }
}
