using System.Runtime.InteropServices;
using SpotlightCommon;
using SpotlightCommon.Helpers.CopyPaste;
using O = Microsoft.Office.Interop.Word;

namespace WordAddIn
{
    [ComVisible(true)]
    public class Ribbon : RibbonBase
    {
        /// <summary>
        /// One field a formula at the selection, in the grid's order: cells of a row separated by a
        /// tab, rows by a paragraph.
        /// </summary>
        public static void PasteFormulas(FormulasInfo oFormulasInfo)
        {
            O.Selection oSelection = ThisAddIn.m_oApplication.Selection;
            FormulaInfo oPrevious = null;
            oFormulasInfo.Paste((oFormula, oDataPoint) =>
            {
                if (oPrevious.NotNull())
                    oSelection.TypeText(oFormula.m_iRow != oPrevious.m_iRow ? "\r" : "\t");
                oPrevious = oFormula;
                O.Field oField = WordCommonImpl.CreateNewShape(null, false, oDataPoint.GetFormulaType());
                // The caret goes behind the still empty field; the value written into it moves the caret along.
                oSelection.SetRange(oField.Result.End, oField.Result.End);
                return oField;
            });
        }
    }
}
