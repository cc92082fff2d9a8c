using System.Collections.Generic;
using System.Runtime.InteropServices;
using SpotlightCommon.Helpers.CopyPaste;

namespace SpotlightCommon
{
    public interface ICommentsCommon
    {
    }

    public interface IDataHistoryCommon
    {
    }

    public class CommentsImpl : ICommentsCommon
    {
    }

    public class DataHistoryImpl : IDataHistoryCommon
    {
    }

    /// <summary>
    /// A grid the spreadsheet add-in sends to PowerPoint.
    /// </summary>
    public class ImportCellsInfo
    {
        public bool m_bUseActiveDocument;
        public string m_sName;
        public List<FormulaInfo> m_listFormulas;
    }

    /// <summary>
    /// The PowerPoint add-in's automation entry, called by the spreadsheet add-in.
    /// </summary>
    [ComVisible(true)]
    [Guid("5C1F6E2A-8B7D-4E3C-9A41-2D6B0F9E7C53")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISpotlightPPT
    {
        void ImportCells(string sCellsInfo);
    }
}

namespace SpotlightCommon.Helpers.CopyPaste
{
    using System;
    using SpotlightCommon.UiApi;

    /// <summary>
    /// One copied cell of the source grid.
    /// </summary>
    public class FormulaInfo
    {
        public string m_sFormula;
        public string m_sValue;
        public string m_sNumberFormat;
        public int m_iRow;
        public int m_iColumn;
    }

    public class FormulasInfo
    {
        public OfficeApp m_eSourceOfficeApp;
        public List<FormulaInfo> m_listFormulas = new List<FormulaInfo>();

        /// <summary>
        /// Each cell holding a formula gets a new cell from fnCreateCell, with the formula, number
        /// format, value and unformatted value written into it.
        /// </summary>
        public void Paste(Func<FormulaInfo, UiDataPoint, object> fnCreateCell)
        {
            ISpotlightCommon oCommon = SpotlightCommonCF.Get;
            foreach (FormulaInfo oFormula in m_listFormulas)
            {
                UiDataPoint oDataPoint = UiDataPoint.FromNeonFormula(oFormula.m_sFormula);
                if (oDataPoint.IsNull())
                    continue;
                object oCell = fnCreateCell(oFormula, oDataPoint);
                oCommon.SetNeonFormula(oCell, oDataPoint, "");
                oCommon.SetFormulaNumberFormat(oCell, oFormula.m_sNumberFormat);
                oCommon.SetFormulaValue(oCell, oFormula.m_sValue, oDataPoint.GetFormulaType());
                oCommon.SetFormulaUnformattedValue(oCell, oFormula.m_sValue);
            }
        }
    }
}
