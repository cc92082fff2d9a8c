/*
 * Serves the ribbon XML embedded as the resource Ribbon.xml and answers Office's callbacks. The
 * onLoad callback stores the ribbon handle in a static field, which invalidateControls and
 * ActivateSpotlightRibbonTab then read. Button presses reach OnButtonActionEx by control id, where
 * only PressRefresh has an effect.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Office.Core;

namespace SpotlightCommon
{
    /// <summary>
    /// The add-ins' ribbon: one tab with a Refresh button; Office calls the XML's callbacks by name.
    /// </summary>
    [ComVisible(true)]
    public class RibbonBase : IRibbonExtensibility
    {
        private const string SPOTLIGHT_TAB = "SpotlightTab";
        /// <summary>
        /// Static, so every instance shares it; null until Ribbon_Load runs.
        /// </summary>
        private static IRibbonUI m_oRibbonUI;

        public string GetCustomUI(string RibbonID)
        {
            // RibbonID is not read, so every ribbon id gets the same XML; without that resource
            // the stream is null and StreamReader throws.
            using (var oReader = new StreamReader(typeof(RibbonBase).Assembly.GetManifestResourceStream("Ribbon.xml")))
                return oReader.ReadToEnd();
        }

        public void Ribbon_Load(IRibbonUI oRibbonUI)
        {
            m_oRibbonUI = oRibbonUI;
        }

        public void OnButtonAction(IRibbonControl oControl)
        {
            OnButtonActionEx(oControl.Id);
        }

        public static void OnButtonActionEx(string sControlId)
        {
            switch (sControlId)
            {
                case "PressRefresh":
                    NeonFormulaManager.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Null invalidates every control of the ribbon.
        /// </summary>
        public static void invalidateControls(string sControlId)
        {
            if (m_oRibbonUI.IsNull())
                return;
            if (sControlId.NotNull())
            {
                m_oRibbonUI.InvalidateControl(sControlId);
                return;
            }
            var oXml = new XmlDocument();
            // Each id attribute in the XML, tabs and groups included, is invalidated.
            oXml.LoadXml(new RibbonBase().GetCustomUI(null));
            foreach (XmlAttribute oId in oXml.SelectNodes("//@id"))
                m_oRibbonUI.InvalidateControl(oId.Value);
        }

        public static void ActivateSpotlightRibbonTab()
        {
            m_oRibbonUI?.ActivateTab(SPOTLIGHT_TAB);
        }
    }
}
