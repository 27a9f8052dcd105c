using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.CompositeUI.UIElements
{
    /// <summary>
    /// UI extension sites by name (a ToolStrip, a ToolStripItemCollection or a ToolStripDropDownItem
    /// such as a menu item); a lookup searches the ancestors.
    /// </summary>
    public class UIExtensionSiteCollection
    {
        private readonly WorkItem workItem;
        private readonly Dictionary<string, UIExtensionSite> sites = new Dictionary<string, UIExtensionSite>();

        internal UIExtensionSiteCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public void RegisterSite(string siteName, object uiElement)
        {
            this.sites.Add(siteName, new UIExtensionSite(uiElement));
        }

        public UIExtensionSite this[string siteName]
        {
            get
            {
                for (WorkItem w = this.workItem; w != null; w = w.Parent)
                {
                    UIExtensionSite site;
                    if (w.UIExtensionSites.sites.TryGetValue(siteName, out site))
                    {
                        return site;
                    }
                }

                throw new ArgumentException("No UI extension site named " + siteName);
            }
        }
    }

    /// <summary>
    /// A place in the host's UI where tool strip items are added.
    /// </summary>
    public class UIExtensionSite
    {
        private readonly object uiElement;

        internal UIExtensionSite(object uiElement)
        {
            this.uiElement = uiElement;
        }

        public TElement Add<TElement>(TElement uiElement)
        {
            var item = uiElement as ToolStripItem;
            var strip = this.uiElement as ToolStrip;
            var collection = this.uiElement as ToolStripItemCollection;
            var dropDown = this.uiElement as ToolStripDropDownItem;
            if (item == null)
            {
                throw new ArgumentException("Only tool strip items can be added to a site.");
            }

            // WinForms on .NET takes an item out of the strip that held it; Mono leaves it there,
            // and that strip keeps laying it out over the host's first item.
            item.Owner?.Items.Remove(item);
            if (strip != null)
            {
                strip.Items.Add(item);
            }
            else if (collection != null)
            {
                collection.Add(item);
            }
            else if (dropDown != null)
            {
                dropDown.DropDownItems.Add(item);
            }
            else
            {
                throw new ArgumentException("Unsupported site element " + this.uiElement.GetType());
            }

            return uiElement;
        }
    }
}

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    /// <summary>
    /// Marks a view class; nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartPartAttribute : Attribute
    {
    }

    /// <summary>
    /// A place that shows views (smart parts).
    /// </summary>
    public interface IWorkspace
    {
        object ActiveSmartPart { get; }

        void Show(object smartPart);

        void Close(object smartPart);
    }
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
    /// <summary>
    /// Shows its controls stacked like a deck of cards, the last shown on top and filling it.
    /// </summary>
    public class DeckWorkspace : Control, IWorkspace
    {
        // In the order shown; the last one is on top.
        private readonly List<Control> parts = new List<Control>();

        public object ActiveSmartPart
        {
            get { return this.parts.Count == 0 ? null : this.parts[this.parts.Count - 1]; }
        }

        public void Show(object smartPart)
        {
            var control = (Control)smartPart;
            this.parts.Remove(control);
            this.parts.Add(control);
            if (!this.Controls.Contains(control))
            {
                this.Controls.Add(control);
            }

            control.Dock = DockStyle.Fill;
            control.Visible = true;
            control.BringToFront();
        }

        /// <summary>
        /// Removes the part without disposing it; the one shown before comes to the front.
        /// </summary>
        public void Close(object smartPart)
        {
            this.parts.Remove((Control)smartPart);
            this.Controls.Remove((Control)smartPart);
            Control next = (Control)this.ActiveSmartPart;
            if (next != null)
            {
                next.BringToFront();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Also covers a part that is disposed while shown.
            this.parts.Remove(e.Control);
            base.OnControlRemoved(e);
        }
    }
}
