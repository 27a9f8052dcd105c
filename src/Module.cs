/*
 * Plugs the media module into the composite UI host through the root work item it receives by
 * injection. On load it creates a ControlledWorkItem of ModuleController under that root and runs
 * it immediately.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library ;
using System.Windows.Forms;
using System.Configuration;

namespace  FTM.UI.MediaModule
{
    public class Module : MyModule
    {
        [InjectionConstructor]
        public Module([ServiceDependency] WorkItem rootWorkItem)
            : base(rootWorkItem)
        { 
        
        }
        
        public override void Load()
        {
            base.Load();

            // Run the ControlledWorkItem by default.
            _rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>().Run();         
        }

        public override ApplicationSettingsBase[] Settings 
        { 
            // Each read builds a new one-element array around the shared default settings
            // instance.
            get { return new ApplicationSettingsBase[] { Properties.Settings.Default }; } 
        }
    }
}
