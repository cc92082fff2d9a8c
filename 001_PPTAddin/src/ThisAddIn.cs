/*
 * Starts the PowerPoint add-in. Initialize casts the host and wires Startup and Shutdown. Startup
 * copies the application into a static, sets the shared implementation in SpotlightCommonCF,
 * records the UI thread and installs hooks, which Shutdown disposes. Code that reads
 * m_oApplication or SpotlightCommonCF.Get depends on Startup having run first.
 */
using System;
using Microsoft.Office.Core;
using SpotlightCommon;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace PPTAddIn
{
    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        public PowerPoint.Application Application;
        /// <summary>
        /// Static copy for code that has no instance at hand, such as DisableScreenUpdates; it is
        /// null until Startup runs.
        /// </summary>
        public static PowerPoint.Application m_oApplication;
        public static ISpotlightCommon m_oCommonImpl;
        private Hooks.HooksImpl m_oHooks;

        protected override void Initialize()
        {
            Application = (PowerPoint.Application)HostApplication;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            m_oApplication = Application;
            m_oCommonImpl = new PPTCommonImpl();
            SpotlightCommonCF.Get = m_oCommonImpl;
            // Called on the thread that raised Startup, so MainUIThread.Invoke later marshals work
            // back to that thread.
            MainUIThread.Record();
            m_oHooks = new Hooks.HooksImpl();
            m_oHooks.Install();
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            m_oHooks.Dispose();
        }

        protected override object RequestComAddInAutomationService()
        {
            return new SpotlightPPTImpl();
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new Ribbon();
        }
    }

    internal static class Globals
    {
        public static ThisAddIn ThisAddIn;
    }
}
