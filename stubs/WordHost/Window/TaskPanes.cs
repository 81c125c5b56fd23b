// Stand-in for Office's custom task panes: the ICTPFactory handed to the add-in and the panes it creates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using WordHost.Model;

namespace WordHost.Shell
{
    /// <summary>
    /// CreateCTP instantiates the UserControl whose [ProgId] is named, as Office does through the
    /// ProgId's registration. Each pane belongs to one document window.
    /// </summary>
    public class TaskPaneFactory : ICTPFactory
    {
        private readonly List<TaskPane> panes = new List<TaskPane>();
        private readonly WordApplication application;

        public TaskPaneFactory(WordApplication application)
        {
            this.application = application;
        }

        /// <summary>
        /// Raised when a pane is created, shown, hidden or deleted.
        /// </summary>
        public event EventHandler Changed;

        public List<TaskPane> Panes
        {
            get { lock (panes) return panes.ToList(); }
        }

        public CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
        {
            // Only assemblies already loaded in this AppDomain are searched, so a control whose
            // assembly is not yet loaded gives the "not registered" COMException, unlike Office,
            // which finds any control registered under the ProgId.
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(AddInLoader.TypesOf)
                .FirstOrDefault(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == CTPAxID);
            if (type == null)
            {
                throw new COMException($"The ActiveX control {CTPAxID} is not registered.");
            }

            var pane = new TaskPane(this, (Control)Activator.CreateInstance(type), CTPTitle, CTPParentWindow as WordWindow ?? application.ActiveWindow);
            lock (panes)
            {
                panes.Add(pane);
            }

            OnChanged();
            return pane;
        }

        internal void Remove(TaskPane pane)
        {
            lock (panes)
            {
                panes.Remove(pane);
            }

            OnChanged();
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class TaskPane : CustomTaskPane
    {
        private readonly TaskPaneFactory factory;
        private bool visible;
        private bool deleted;

        internal TaskPane(TaskPaneFactory factory, Control control, string title, object window)
        {
            this.factory = factory;
            Control = control;
            Title = title;
            Window = window;
        }

        public event _CustomTaskPaneEvents_VisibleStateChangeEventHandler VisibleStateChange;

        public string Title { get; }

        public Control Control { get; }

        public object Window { get; }

        public object ContentControl => Control;

        public bool Visible
        {
            get
            {
                CheckDeleted();
                return visible;
            }

            set
            {
                CheckDeleted();
                if (visible == value)
                {
                    return;
                }

                visible = value;
                factory.OnChanged();
                VisibleStateChange?.Invoke(this);
            }
        }

        public void Delete()
        {
            CheckDeleted();
            deleted = true;
            visible = false;
            factory.Remove(this);
        }

        private void CheckDeleted()
        {
            if (deleted)
            {
                throw new COMException("The task pane has been deleted or is otherwise no longer valid.");
            }
        }
    }
}
