using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using FTM.Connectivity;
using FTM.Media;
using FTM.Shared.Services;
using FTM.UI.Common.Services;
using FTM.UI.MediaModule;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library.Commands;
using TaldaTor.Shared.Interfaces;

namespace Shell
{
    /// <summary>
    /// The main window: a menu strip, a toolbar and one deck workspace, around a root work item
    /// that holds the services and UI sites the module expects of its host.
    /// </summary>
    public class MainForm : Form
    {
        private readonly Module module;

        [EventPublication("FtmDatabaseClosing")]
        public event EventHandler FtmDatabaseClosing;

        public WorkItem RootWorkItem { get; } = new WorkItem();

        public MainForm(IDataService dataService)
        {
            this.Text = "Media workspace";
            this.Size = new Size(1100, 720);
            var workspace = new DeckWorkspace { Dock = DockStyle.Fill };
            var toolbar = new ToolStrip();
            var menu = new MenuStrip();
            var viewMenu = new ToolStripMenuItem("&View");
            menu.Items.Add(viewMenu);
            this.Controls.Add(workspace);
            this.Controls.Add(toolbar);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;

            // Built after the first control exists, so the UI thread's context is in place for the broker.
            WorkItem root = this.RootWorkItem;
            root.Services.Add<IDataService>(dataService);
            root.Services.AddNew<WorkItemActivationService, IWorkItemActivationService>();
            root.Services.Add<IConnectionManager>(new ConnectionManager());
            root.Services.Add<ICloudSyncService>(new CloudSyncService());
            root.Services.Add<ISyncService>(new SyncService());
            root.Services.Add<ILocatorService>(new LocatorService());
            root.Services.Add<IFTMMessageBoxService>(new MessageBoxService());
            var history = root.Services.AddNew<NavigationHistory>();
            toolbar.Items.AddRange(new ToolStripItem[] { NavigationButton("Back", -1, history), NavigationButton("Forward", 1, history), new ToolStripSeparator() });
            root.UIExtensionSites.RegisterSite("MainToolbar", toolbar);
            root.UIExtensionSites.RegisterSite("ViewMenu", viewMenu);
            root.UIExtensionSites.RegisterSite("EndMenu", menu.Items);
            root.Workspaces.Add(workspace, MediaCollectionController.MainWorkspace);
            root.Activate();
            root.Items.Add(this);
            root.Items.AddNew<MediaCommands>();
            this.module = root.Items.AddNew<Module>();
            this.module.Load();
            root.Commands["Media_View"].Execute();
        }

        /// <summary>
        /// Goes that many steps through the navigation history; off at its end, with the page it
        /// leads to as its tooltip.
        /// </summary>
        private static ToolStripButton NavigationButton(string text, int step, NavigationHistory history)
        {
            var button = new ToolStripButton(text) { Name = "navigate" + text, Enabled = false };
            button.Click += (sender, e) => history.Go(step);
            history.Changed += (sender, e) =>
            {
                button.Enabled = history.CanGo(step);
                button.ToolTipText = history.PageTitle(step);
            };
            return button;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            this.FtmDatabaseClosing?.Invoke(this, EventArgs.Empty);
            FTM.Shared.Settings.Default.Save();
            foreach (ApplicationSettingsBase settings in this.module.Settings)
                settings.Save();
        }
    }
}
