using SpotlightCommon.Helpers.CopyPaste;

namespace PPTAddIn.Helpers
{
    public class CopyPaste
    {
        /// <summary>
        /// One text box a formula on the current slide, at its cell's column and row in steps of the
        /// default box size (50 by 20).
        /// </summary>
        public static void PasteFormulas(FormulasInfo oFormulasInfo)
        {
            oFormulasInfo.Paste((oFormula, oDataPoint) => PPTCommonImpl.CreateNewShape(null, false, oDataPoint.GetFormulaType(),
                iLeft: oFormula.m_iColumn * 50, iTop: oFormula.m_iRow * 20));
        }
    }
}
