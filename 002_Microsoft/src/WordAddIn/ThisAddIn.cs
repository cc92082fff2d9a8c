/*
 * Starts the Word add-in. Initialize casts the host and wires Startup, which copies the
 * application into a static, sets the shared implementation in SpotlightCommonCF and records the
 * UI thread. Unlike the PowerPoint add-in, it installs no hooks and exposes no automation object.
 */
using System;
using Microsoft.Office.Core;
using SpotlightCommon;
using Word = Microsoft.Office.Interop.Word;

namespace WordAddIn
{
    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        public Word.Application Application;
        /// <summary>
        /// Read by DisableScreenUpdates and Ribbon.PasteFormulas; it is null until Startup runs.
        /// </summary>
        public static Word.Application m_oApplication;

        /// <summary>
        /// The active window's handle.
        /// </summary>
        public int HWND => Application.ActiveWindow.Hwnd;

        protected override void Initialize()
        {
            Application = (Word.Application)HostApplication;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            m_oApplication = Application;
            SpotlightCommonCF.Get = new WordCommonImpl();
            MainUIThread.Record();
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
