// Stand-in for Word's ribbon, backstage and context menus: WinForms controls built from the add-in's ribbon XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace WordHost.Shell
{
    /// <summary>
    /// Labels, supertips and the enabled, visible and pressed states are read from the XML or
    /// through their get* callbacks when a control is built, and again on Invalidate and
    /// InvalidateControl. Dynamic menus ask getContent each time they open; context menus are
    /// built each time they open. Images are not shown: Mono cannot turn an IPictureDisp into an
    /// image, so loadImage is not called.
    /// </summary>
    public class RibbonBar
    {
        private static readonly XNamespace Ui = AddInLoader.CustomUINamespace;
        private readonly List<Binding> bindings = new List<Binding>();
        private readonly List<ToolStrip> groupStrips = new List<ToolStrip>();
        private readonly AddInLoader loader;

        public RibbonBar(AddInLoader loader)
        {
            this.loader = loader;
        }

        /// <summary>
        /// Called before every callback, so that Word's selection follows the text box.
        /// </summary>
        public Action BeforeCallback { get; set; }

        /// <summary>
        /// Told of every callback that throws (Word shows none of them).
        /// </summary>
        public Action<string, Exception> CallbackFailed { get; set; }

        private IEnumerable<XElement> Commands => loader.CustomUI?.Element(Ui + "commands")?.Elements(Ui + "command") ?? Enumerable.Empty<XElement>();

        private IEnumerable<XElement> Backstage => loader.CustomUI?.Element(Ui + "backstage")?.Elements() ?? Enumerable.Empty<XElement>();

        /// <summary>
        /// One page per tab the add-in adds (tabs with an id; groups added to Word's own tabs have
        /// no tab here to go to).
        /// </summary>
        public List<TabPage> CreateTabs()
        {
            var pages = new List<TabPage>();
            IEnumerable<XElement> tabs = loader.CustomUI?.Element(Ui + "ribbon")?.Element(Ui + "tabs")?.Elements(Ui + "tab") ?? Enumerable.Empty<XElement>();
            // Only tabs with an id become pages, so a tab named by idQ is skipped here, whereas
            // Word shows such a tab.
            foreach (XElement tab in tabs.Where(t => t.Attribute("id") != null))
            {
                var page = new TabPage { Name = (string)tab.Attribute("id") };
                var groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = true, AutoScroll = true };
                foreach (XElement group in tab.Elements(Ui + "group"))
                {
                    var toolStrip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false };
                    toolStrip.Items.AddRange(group.Elements().SelectMany(e => CreateItems(e, false, true)).ToArray());
                    var box = new GroupBox { Height = 70, Name = (string)group.Attribute("id") };
                    box.Controls.Add(toolStrip);
                    groupStrips.Add(toolStrip);
                    groups.Controls.Add(box);
                    Bind(group, box, null);
                }

                page.Controls.Add(groups);
                Bind(tab, page, null);
                pages.Add(page);
            }

            Refresh(null);
            return pages;
        }

        /// <summary>
        /// The add-in's own backstage entries (those with an id), shown on the File tab.
        /// </summary>
        public List<ToolStripItem> CreateBackstageItems()
        {
            // Every top-level backstage element goes through CreateItems, which has no case for a
            // backstage tab, so tabs and their columns are dropped and only buttons and the like
            // appear; Word's backstage shows the add-in's tabs as full pages.
            return Backstage.Where(e => e.Attribute("id") != null).SelectMany(e => CreateItems(e, false, true)).ToList();
        }

        /// <summary>
        /// Ties one of Word's own commands to what the XML says of its idMso: the backstage entry's
        /// visibility and the command's enabled state.
        /// </summary>
        public void BindBuiltIn(ToolStripItem item, string idMso)
        {
            foreach (XElement element in Backstage.Concat(Commands).Where(e => (string)e.Attribute("idMso") == idMso))
            {
                Bind(element, null, item).BuiltIn = true;
            }
        }

        /// <summary>
        /// Runs the add-in's onAction for a repurposed command; true when it cancelled Word's own.
        /// </summary>
        public bool Repurpose(string idMso)
        {
            XElement command = Commands.FirstOrDefault(c => (string)c.Attribute("idMso") == idMso && c.Attribute("onAction") != null);
            bool cancelDefault = false;
            if (command != null)
            {
                Call((string)command.Attribute("onAction"), command, false, ref cancelDefault);
            }

            return cancelDefault;
        }

        /// <summary>
        /// Items the add-in puts into one of Word's context menus, placed by insertBeforeMso or
        /// insertAfterMso among Word's own items (named by their idMso), else at the end.
        /// </summary>
        public void AddContextMenuItems(ToolStripItemCollection items, string idMso)
        {
            IEnumerable<XElement> menus = loader.CustomUI?.Element(Ui + "contextMenus")?.Elements(Ui + "contextMenu") ?? Enumerable.Empty<XElement>();
            foreach (XElement element in menus.Where(m => (string)m.Attribute("idMso") == idMso).Elements())
            {
                string before = (string)element.Attribute("insertBeforeMso");
                string after = (string)element.Attribute("insertAfterMso");
                int index = before != null && items.ContainsKey(before) ? items.IndexOfKey(before) : after != null && items.ContainsKey(after) ? items.IndexOfKey(after) + 1 : items.Count;
                foreach (ToolStripItem item in CreateItems(element, true, false))
                {
                    items.Insert(index++, item);
                }
            }
        }

        /// <summary>
        /// Reads the controls with that id again, or every control when id is null.
        /// </summary>
        public void Refresh(string id)
        {
            foreach (Binding binding in bindings.Where(b => id == null || b.Id == id).ToList())
            {
                Apply(binding);
            }

            foreach (ToolStrip toolStrip in groupStrips)
            {
                toolStrip.Parent.Width = toolStrip.GetPreferredSize(Size.Empty).Width + 12;
                toolStrip.Parent.Visible = !(toolStrip.Parent.Tag is false) && toolStrip.Items.Cast<ToolStripItem>().Any(i => i.Available);
            }
        }

        private IEnumerable<ToolStripItem> CreateItems(XElement element, bool inMenu, bool keep)
        {
            ToolStripItem item;
            switch (element.Name.LocalName)
            {
                case "button":
                    item = inMenu ? new ToolStripMenuItem() : new ToolStripButton();
                    item.Click += (s, e) => OnAction(element, false);
                    break;

                case "toggleButton":
                case "checkBox":
                    item = inMenu ? new ToolStripMenuItem() : new ToolStripButton();
                    item.Click += (s, e) =>
                    {
                        bool pressed = !IsChecked(item);
                        SetChecked(item, pressed);
                        OnAction(element, pressed);
                    };
                    break;

                case "labelControl":
                    item = new ToolStripLabel();
                    break;

                case "menu":
                    item = inMenu ? new ToolStripMenuItem() : new ToolStripDropDownButton();
                    ((ToolStripDropDownItem)item).DropDownItems.AddRange(element.Elements().SelectMany(e => CreateItems(e, true, keep)).ToArray());
                    break;

                case "dynamicMenu":
                    var dynamicMenu = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
                    dynamicMenu.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
                    dynamicMenu.DropDownOpening += (s, e) => FillDynamicMenu(element, dynamicMenu);
                    item = dynamicMenu;
                    break;

                case "splitButton":
                    XElement action = element.Elements().FirstOrDefault(e => e.Name.LocalName == "button" || e.Name.LocalName == "toggleButton");
                    var splitButton = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripSplitButton();
                    splitButton.DropDownItems.AddRange(element.Elements(Ui + "menu").Elements().SelectMany(e => CreateItems(e, true, keep)).ToArray());
                    if (action != null)
                    {
                        EventHandler click = (s, e) => OnAction(action, !IsChecked(splitButton));
                        if (splitButton is ToolStripSplitButton split)
                        {
                            split.ButtonClick += click;
                        }
                        else
                        {
                            splitButton.Click += click;
                        }

                        BindItem(action, splitButton, keep);
                    }

                    item = splitButton;
                    break;

                case "separator":
                case "menuSeparator":
                    return new ToolStripItem[] { new ToolStripSeparator() };

                case "box":
                case "buttonGroup":
                    return element.Elements().SelectMany(e => CreateItems(e, inMenu, keep)).ToList();

                default:
                    // Controls with no case above, such as comboBox, editBox, dropDown, gallery
                    // and dialogBoxLauncher, give no item at all here, whereas Word shows each of
                    // them.
                    return Enumerable.Empty<ToolStripItem>();
            }

            item.Name = (string)element.Attribute("id") ?? (string)element.Attribute("idMso");
            // Only the size attribute is read; a getSize callback is ignored here, whereas Word
            // calls it to choose between normal and large.
            if (!inMenu && (string)element.Attribute("size") == "large")
            {
                item.TextImageRelation = TextImageRelation.ImageAboveText;
            }

            BindItem(element, item, keep);
            return new[] { item };
        }

        /// <summary>
        /// An item that is not kept (a dynamic menu's content, made again each time the menu opens) is
        /// read once, and not again on Refresh.
        /// </summary>
        private void BindItem(XElement element, ToolStripItem item, bool keep)
        {
            Binding binding = Bind(element, null, item);
            if (!keep)
            {
                bindings.Remove(binding);
                Apply(binding);
            }
        }

        private void FillDynamicMenu(XElement element, ToolStripDropDownItem menu)
        {
            bool cancelDefault = false;
            string content = Call((string)element.Attribute("getContent"), element, false, ref cancelDefault) as string;
            menu.DropDownItems.Clear();
            if (!string.IsNullOrEmpty(content))
            {
                menu.DropDownItems.AddRange(XElement.Parse(content).Elements().SelectMany(e => CreateItems(e, true, false)).ToArray());
            }

            if (menu.DropDownItems.Count == 0)
            {
                menu.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
            }
        }

        private void OnAction(XElement element, bool pressed)
        {
            string onAction = (string)element.Attribute("onAction");
            if (onAction != null)
            {
                bool cancelDefault = false;
                Call(onAction, element, pressed, ref cancelDefault);
            }
        }

        private static bool IsChecked(ToolStripItem item)
        {
            return (item as ToolStripButton)?.Checked ?? (item as ToolStripMenuItem)?.Checked ?? false;
        }

        private static void SetChecked(ToolStripItem item, bool pressed)
        {
            if (item is ToolStripButton button)
            {
                button.Checked = pressed;
            }
            else if (item is ToolStripMenuItem menuItem)
            {
                menuItem.Checked = pressed;
            }
        }

        private Binding Bind(XElement element, Control control, ToolStripItem item)
        {
            var binding = new Binding { Element = element, Control = control, Item = item, Id = (string)element.Attribute("id") ?? (string)element.Attribute("idMso") };
            bindings.Add(binding);
            return binding;
        }

        private void Apply(Binding binding)
        {
            XElement element = binding.Element;
            bool visible = GetFlag(element, "visible", true);
            bool enabled = GetFlag(element, "enabled", true);
            if (binding.Control != null)
            {
                binding.Control.Text = GetText(element, "label") ?? binding.Control.Text;
                binding.Control.Tag = visible;
                return;
            }

            ToolStripItem item = binding.Item;
            if (element.Attribute("visible") != null || element.Attribute("getVisible") != null || !binding.BuiltIn)
            {
                item.Visible = visible;
            }

            if (element.Attribute("enabled") != null || element.Attribute("getEnabled") != null || !binding.BuiltIn)
            {
                item.Enabled = enabled;
            }

            if (binding.BuiltIn)
            {
                return;
            }

            // A split button without a label of its own shows its button's.
            item.Text = GetText(element, "label") ?? (element.Name.LocalName == "splitButton" && item.Text.Length > 0 ? item.Text : item.Name);
            // Only one tooltip is set here: the supertip when there is one, else the screentip;
            // Word shows both, with the screentip as the title above the supertip.
            item.ToolTipText = GetText(element, "supertip") ?? GetText(element, "screentip");
            if (element.Attribute("pressed") != null || element.Attribute("getPressed") != null)
            {
                SetChecked(item, GetFlag(element, "pressed", false));
            }
        }

        private string GetText(XElement element, string property)
        {
            string callback = (string)element.Attribute("get" + char.ToUpperInvariant(property[0]) + property.Substring(1));
            bool cancelDefault = false;
            return callback == null ? (string)element.Attribute(property) : Call(callback, element, false, ref cancelDefault) as string;
        }

        private bool GetFlag(XElement element, string property, bool unset)
        {
            string callback = (string)element.Attribute("get" + char.ToUpperInvariant(property[0]) + property.Substring(1));
            bool cancelDefault = false;
            object value = callback == null ? (bool?)element.Attribute(property) : Call(callback, element, false, ref cancelDefault);
            return value as bool? ?? unset;
        }

        private object Call(string callback, XElement element, bool pressed, ref bool cancelDefault)
        {
            try
            {
                BeforeCallback?.Invoke();
                return loader.InvokeControl(callback, loader.Control(element), pressed, ref cancelDefault);
            }
            catch (Exception ex)
            {
                CallbackFailed?.Invoke(callback, ex);
                return null;
            }
        }

        private class Binding
        {
            public XElement Element;
            public Control Control;
            public ToolStripItem Item;
            public string Id;
            public bool BuiltIn;
        }
    }
}
