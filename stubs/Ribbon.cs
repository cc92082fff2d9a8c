// Stand-in for the ribbon objects Office hands to an add-in (Office cannot run here): the example
// host and the tests pass these to the add-in's ribbon callbacks.
namespace Microsoft.Office.Core
{
    using System.Collections.Generic;

    public class RibbonUI : IRibbonUI
    {
        public List<string> InvalidatedControls = new List<string>();
        public string ActiveTab;

        public void InvalidateControl(string ControlID)
        {
            InvalidatedControls.Add(ControlID);
        }

        public void ActivateTab(string ControlID)
        {
            ActiveTab = ControlID;
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string sId)
        {
            Id = sId;
        }

        public string Id { get; }
    }
}
