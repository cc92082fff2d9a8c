/*
 * Exposes the PowerPoint ribbon to COM and passes pasted formulas to the helper that lays out text
 * boxes on the slide.
 */
using System.Runtime.InteropServices;
using SpotlightCommon;
using SpotlightCommon.Helpers.CopyPaste;

namespace PPTAddIn
{
    [ComVisible(true)]
    public class Ribbon : RibbonBase
    {
        public static void PasteFormulas(FormulasInfo oFormulasInfo)
        {
            Helpers.CopyPaste.PasteFormulas(oFormulasInfo);
        }
    }
}
