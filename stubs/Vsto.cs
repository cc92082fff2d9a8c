// Stand-in for the VSTO runtime (Microsoft.Office.Tools), which cannot run here: the host creates
// the add-in, hands it the application object and calls Start / Stop, as Office does.
namespace Microsoft.Office.Tools
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Office.Core;

    public class CustomTaskPaneCollection : List<object>
    {
    }

    public abstract class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        protected object HostApplication { get; private set; }

        protected virtual object RequestComAddInAutomationService()
        {
            return null;
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        protected virtual void Initialize()
        {
        }

        // What Office does when it loads the add-in.
        public void Start(object oHostApplication)
        {
            HostApplication = oHostApplication;
            Initialize();
            Startup?.Invoke(this, EventArgs.Empty);
        }

        // What Office does when it unloads the add-in.
        public void Stop()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        public object GetAutomationObject()
        {
            return RequestComAddInAutomationService();
        }

        public IRibbonExtensibility GetRibbonExtensibility()
        {
            return CreateRibbonExtensibilityObject();
        }
    }
}
