/*
 * Exposes System.Progress<T> through ICustomProgress<T>, so code holding only the interface can
 * subscribe to progress reports.
 */
using System;
using Talmevio.Seltetec.Facade.Interface.Client.Async;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CustomProgress<T> : System.Progress<T>, ICustomProgress<T>
    {
        public CustomProgress()
        {}
        
        /// <summary>
        /// Both accessors forward to the base Progress&lt;T&gt; event, so the two event names share
        /// one subscriber list.
        /// </summary>
        event EventHandler<T> ICustomProgress<T>.ProgressChanged 
        { 
            add { ProgressChanged += value; }
            remove { ProgressChanged -= value; }
        }
    }
}
