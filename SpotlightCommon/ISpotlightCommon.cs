/*
 * Defines the contract between the shared code and each Office add-in. OfficeApp names the host,
 * ISpotlightCommon lists what the shared code asks of it, and SpotlightCommonCF holds the single
 * instance the add-in sets at startup. FormulasInfo.Paste and NeonFormulaManager reach documents
 * through SpotlightCommonCF.Get. Cells, shapes, ranges, pages and documents are typed as object,
 * so each host passes its own COM objects through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Tools;
using SpotlightCommon.Helpers.CopyPaste;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;

namespace SpotlightCommon
{
    public enum OfficeApp
    {
        Excel,
        WORD,
        POWERPOINT
    }

    /// <summary>
    /// What the shared client asks of the Office application it runs in; each add-in implements it.
    /// </summary>
    public interface ISpotlightCommon
    {
        long Hwnd { get; }
        bool ApplicationReady { get; }
        string ProductName { get; }
        object Application { get; }
        OfficeApp OfficeAppType { get; }
        object Selection { get; }
        object ActiveDocument { get; }
        CustomTaskPaneCollection CustomTaskPanes { get; }
        string OfficeAppVersion { get; }
        ICommentsCommon Comments { get; }
        IDataHistoryCommon DataHistory { get; }
        bool isReportSheetChanged { get; set; }
        bool isDesignFormattedReportSelectedInExcel { get; }
        Dictionary<string, object> saveCascadeRangeValues { get; }

        void RibbonInvalidate();
        void OnLogin();
        bool IsNeonExcelFormulasMode();
        bool IsExcelFormulaBasedSaveEnabled();
        void EnableMainWnd(bool bEnable, bool bSetFocus);
        void ActivateMainWnd();

        /// <summary>
        /// Refresh passes a null selection to cover the whole page, while the formula-manager
        /// dropdown passes the current selection; both ask for every type with
        /// UiDataPoint.Type.ALL.
        /// </summary>
        List<NeonFormulaInfo> ListNeonFormulas(object oSelection, UiDataPoint.Type eDataPointType, out bool bNormalizationRequired);
        bool IsFormulaCell(object oCell, out UiDataPoint oDataPoint);
        void SetFormulaValue(object oCell, string sValue, UiDataPoint.Type eType);
        /// <summary>
        /// Paste and Refresh both pass an empty sSaveData.
        /// </summary>
        void SetNeonFormula(object oRange, UiDataPoint oNeonFormula, string sSaveData);
        object CreateNewFormula(object oShape, bool bBold, UiDataPoint.Type eShapeType);
        /// <summary>
        /// Refresh hands the parent of the selection to AfterRefresh as the page that was
        /// refreshed.
        /// </summary>
        object CellParent(object oCell);
        string GetFormulaNumberFormat(object oCell);
        void SetFormulaNumberFormat(object oCell, string sNumberFormat);
        string GetFormulaValue(object oCell);
        string GetFormulaUnformattedValue(object oCell);
        void SetFormulaUnformattedValue(object oCell, string sValue);
        void SetFormulaValueColor(object oCell, Color clrValue);
        bool MetadataManager_IsUpdateDisabled();
        bool MetadataManager_IsFormattedReportRun();
        /// <summary>
        /// UpdateCell and Refresh pass a null list and then read whatever the host writes back
        /// through ref.
        /// </summary>
        bool IsSubstVarsRun(ref List<SubVarRun.SubVarRunInfo> oSubVars, ref string sDisplayOption);
        void SetSubstVarRun(List<SubVarRun.SubVarRunInfo> oSubVars);
        /// <summary>
        /// Takes the cells wrapped in MetadataLocation; FormulaManager passes the result straight
        /// to SelectRange.
        /// </summary>
        object GetRange(List<NeonFormulaManager.MetadataLocation> arCells);
        void SelectRange(object oRange);
        void PasteFormulas(FormulasInfo oFormulasInfo);
        Rectangle GetFormulaRect(object oCell, out bool bTableBased);
        /// <summary>
        /// Refresh runs all of its cell updates inside a single call to this method.
        /// </summary>
        void ExecuteOfficeAutomation(Action funcScope);
        void InsertEmbeddedDoc(string fileName);
        bool IsEmbeddedDocument();
        /// <summary>
        /// Receives the page from CellParent and the values keyed by formula text, together with
        /// the substitution variables they used.
        /// </summary>
        void AfterRefresh(object oPage, NeonFormulasData mapResponse);
        void OnRepoItemRenamed(UiObject uiObject, string sRenamedItemArtifactId);
        void ReactivateCurrentContext();
        void ShowRibbonDropdown(string sDropdownID, Rectangle rcDropdown);

        bool PageValueDelete(object oSheet, string sName);
        bool DocumentValueDelete(object oDoc, string sName);
        string PageValueRead(object oSheet, string sName);
        string DocumentValueRead(object oDoc, string sName);
        void PageValueWrite(object oDoc, string sName, string sValue);
        void DocumentValueWrite(object oDoc, string sName, string sValue);

        /// <summary>
        /// Receives from ReportSharing the path of a downloaded document.
        /// </summary>
        object OpenDocument(string sFileName);
        string GetActiveDocumentName();
        void BlankOutData(object oDoc);
        string GetDocumentExtension(object oDoc);
        void CloseDocument(object oDoc, bool bSaveChanges);
        void ActivateDocument(object oDoc);
        void SaveDocument(object oDoc);
        void SaveCopyAs(object oDoc, string sFileName);

        void ActivateSpotlightRibbonTab();
        void BeforeExecute(object body, string url, string method);
        void UpdateDataBlock(UiDataPoint oNewDataPoint);
    }

    /// <summary>
    /// The running add-in's implementation, set by its start.
    /// </summary>
    public static class SpotlightCommonCF
    {
        /// <summary>
        /// Null until an add-in's Startup sets it, so shared code called earlier throws
        /// NullReferenceException on first use.
        /// </summary>
        public static ISpotlightCommon Get { get; set; }
    }
}
