/*
 * Implements the shared add-in interface on top of Word, turning its generic document, cell and
 * formula operations into calls on the Word object model. Each formula is a Word expression field.
 * Its code text holds "= " followed by a serialized WordNeonFormula, and the field's result shows
 * the value. GetWordFormula parses that code and SetWordFormula writes it back, so each formula
 * setter reads, changes one part and rewrites the whole code. ListNeonFormulas gathers such fields
 * from a selection or the whole document and filters them by data point type. GetFormulaRect turns
 * a field's table cell or text line into grid-like coordinates, and document-level values go
 * through Storage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using WordAddIn.Properties;
using SpotlightCommon;
using SpotlightCommon.Helpers.CopyPaste;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;
using WordAddin.Helpers;
using NAS = SpotlightCommon.UI.Substitution_Variables.Run.SubVarRun;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using O = Microsoft.Office.Interop.Word;

namespace WordAddIn
{
//----------------------------------------------------------------------------------------
    public class WordCommonImpl : ISpotlightCommon
    {
        //-----------------------------------------------------
        private CommentsImpl m_oCommentsImpl = new CommentsImpl();
        /// <summary>
        /// Both helper objects are created once per instance, and the Comments and DataHistory
        /// properties hand out these same objects on every call.
        /// </summary>
        private DataHistoryImpl m_oDataHistoryIml = new DataHistoryImpl();

        //-----------------------------------------------------
        #region Properties
        long ISpotlightCommon.Hwnd => Globals.ThisAddIn.HWND;
        //-----------------------------------------------------
        bool ISpotlightCommon.ApplicationReady => true;
        //-----------------------------------------------------
        string ISpotlightCommon.ProductName => Resources.Product_Name;
        //-----------------------------------------------------
        object ISpotlightCommon.Application => Globals.ThisAddIn.Application;
        //-----------------------------------------------------
        OfficeApp ISpotlightCommon.OfficeAppType => OfficeApp.WORD;
        //-----------------------------------------------------
        void ISpotlightCommon.RibbonInvalidate()
        {
            Ribbon.invalidateControls(null);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.OnLogin()
        {
            ClickonceUpgradeInfra.UpgradeHandler.HandleApplicationEnvironmentSwitch();
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.IsNeonExcelFormulasMode() =>
            true;

        //-----------------------------------------------------
        bool ISpotlightCommon.IsExcelFormulaBasedSaveEnabled() => false;

        //-----------------------------------------------------
        void ISpotlightCommon.EnableMainWnd(bool bEnable, bool bSetFocus)
        {
            // The window handle is read once and reused, so focus goes to the same window that was
            // just enabled.
            int hwnd = Globals.ThisAddIn.HWND;

            SpotlightCommon.Hooks.NativeMethods.EnableWindow((IntPtr)hwnd, bEnable);

            // Focus is requested only when enabling, because a disabled window cannot take input.
            if (bEnable && bSetFocus)
            {
                ActivateMainWnd(hwnd);
            }
        }

        //-----------------------------------------------------
        void ISpotlightCommon.ActivateMainWnd() => ActivateMainWnd();
        /// <summary>
        /// A zero handle means the add-in's main window. Calling ActivateMainWnd() with no argument
        /// therefore brings Globals.ThisAddIn.HWND to the foreground.
        /// </summary>
        public static void ActivateMainWnd(int iActiveWindowHwnd = 0)
        {
            if (iActiveWindowHwnd == 0)
            {
                iActiveWindowHwnd = Globals.ThisAddIn.HWND;
            }

            SpotlightCommon.Hooks.NativeMethods.SetForegroundWindow((IntPtr)iActiveWindowHwnd);
        }
        //-----------------------------------------------------
        object ISpotlightCommon.Selection
        {
            get
            {
                // Returns the Range of the active window's selection rather than the Selection
                // object, which fits ListNeonFormulas casting its argument to O.Range.
                return ThisAddIn.m_oApplication.ActiveWindow.Selection.Range;
            }
        }
        //-----------------------------------------------------
        object ISpotlightCommon.ActiveDocument
        {
            get
            {
                return ThisAddIn.m_oApplication.ActiveDocument;
            }
        }
        //-----------------------------------------------------
        CustomTaskPaneCollection ISpotlightCommon.CustomTaskPanes
        {
            get
            {
                return Globals.ThisAddIn.CustomTaskPanes;
            }
        }
        //-----------------------------------------------------
        string ISpotlightCommon.OfficeAppVersion
        {
            get
            {
                return Globals.ThisAddIn.Application.Version;
            }
        }
        #endregion Properties
        //-----------------------------------------------------
        List<NeonFormulaInfo> ISpotlightCommon.ListNeonFormulas(object oSelection, UiDataPoint.Type eDataPointType, out bool bNormalizationRequired)
        {
            // Every path through this method reports that normalization is required.
            bNormalizationRequired = true;
            O.Fields oFields = null;

            // Any argument that is not a Range, null included, falls through to scanning every
            // field in the active document.
            O.Range oSel = oSelection as O.Range;

            if (oSel == null)
            {
                oFields = ThisAddIn.m_oApplication.ActiveDocument.Fields;
            }
            else
            {
                oFields = oSel.Fields;
                // When the selection itself contains no field, for example a caret placed inside a
                // field's result, the search narrows to the selection's words and then to its last
                // sentence.
                if (oFields.Count == 0)
                {
                    // The first word that has fields decides the result. Its fields are then
                    // filtered against the selection and no further words are checked.
                    foreach (O.Range oWord in oSel.Words)
                    {
                        oFields = oWord.Fields;
                        if (oFields.Count > 0)
                        {
                            return CheckFields(eDataPointType, oFields, oSel);
                        }
                    }

                    // This branch runs only if no word had fields. If the selection has no
                    // sentences either, the empty Fields collection reaches the final call and
                    // yields an empty list.
                    if (oFields.Count == 0 && oSel.Sentences.Count > 0)
                    {
                        oFields = oSel.Sentences.Last.Fields;
                        return CheckFields(eDataPointType, oFields, oSel);
                    }
                }
            }

            // notice that we can convert Fields to Enumerable and not List, as we just iterate over the fields
            return CheckFields(oFields.Cast<O.Field>(), eDataPointType);
        }

        /// <summary>
        /// Keeps only fields whose result range lies inside the selection or contains it. A caret
        /// inside a field's result keeps that field, but a field that only partly overlaps the
        /// selection is dropped.
        /// </summary>
        private List<NeonFormulaInfo> CheckFields(UiDataPoint.Type eDataPointType, O.Fields oFields, O.Range oSel)
        {
            List<O.Field> listFields = new List<O.Field>();
            foreach (O.Field oField in oFields)
            {
                if (oSel.InRange(oField.Result) || oField.Result.InRange(oSel))
                {
                    listFields.Add(oField);
                }
            }

            return CheckFields(listFields, eDataPointType);
        }

        /// <summary>
        /// Walks the candidate fields and reports progress. Only expression fields are parsed;
        /// every other field type is skipped without notice.
        /// </summary>
        private List<NeonFormulaInfo> CheckFields(IEnumerable<O.Field> listFields, UiDataPoint.Type eDataPointType)
        {
            List<NeonFormulaInfo> arNeonFormulas = new List<NeonFormulaInfo>();
            ProgressScope.UpdateSummary($"Collecting Fields...");
            int index = 0;

            foreach (O.Field oField in listFields)
            {
                // The pre-increment counts every field, not only expression fields, so progress
                // updates appear at the 20th, 40th, 60th field and so on.
                if ((++index % 20) == 0)
                {
                    ProgressScope.UpdateSummary($"Collecting Fields - {index}");
                }

                if (oField.Type == O.WdFieldType.wdFieldExpression)
                {
                    CheckCell(oField, ref arNeonFormulas, eDataPointType);
                }
            }
            return arNeonFormulas;
        }

        //-----------------------------------------------------
        private void CheckCell(O.Field oCell, ref List<NeonFormulaInfo> arNeonFormulas, UiDataPoint.Type eDataPointType)
        {
            UiDataPoint oNeonFormula = null;
            // IsFormulaCell parses the field code and fails for fields that do not hold a readable
            // formula or data point.
            if ((this as ISpotlightCommon).IsFormulaCell(oCell, out oNeonFormula))
            {
                // ALL acts as a wildcard; any other type keeps only formulas of exactly that
                // type.
                if (eDataPointType != UiDataPoint.Type.ALL && eDataPointType != oNeonFormula.GetFormulaType())
                {
                    return;
                }

                // The list is changed in place, so each matching field adds exactly one entry, in
                // document order.
                arNeonFormulas.Add(new NeonFormulaInfo(oNeonFormula, oCell, true));
            }
        }

        bool ISpotlightCommon.IsFormulaCell(object oCell, out UiDataPoint oDataPoint)
        {
            oDataPoint = null;
            // A non-Field argument becomes null, GetWordFormula returns null for it, and the
            // method returns false with a null data point.
            WordNeonFormula formula = GetWordFormula(oCell as O.Field);
            if (formula.IsNull())
            {
                return false;
            }

            // Read data point.
            oDataPoint = formula.NeonFormula;
            // A field code can parse into a formula that still carries no data point, and such a
            // field is not counted as a formula cell.
            if (oDataPoint.IsNull())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// clean the user formula from extra spacing characters which causing comparison issues in the DQ charts -> NEON-29424
        /// note - this logic was bonded to the WordFormula class only for the comparison issue and we don't want to change Excel for the old versions
        /// </summary>
        /// <param name="oField"></param>
        /// <returns></returns>
        private static WordNeonFormula GetWordFormula(O.Field oField)
        {
            // A null field or a null code yields null, which every caller handles as "no formula".
            if (oField.IsNull() || oField.Code.IsNull())
            {
                return null;
            }

            // Read formula string.
            string sFormula = oField.Code.Text;
            // The text is trimmed, one leading '=' is removed, and the rest is trimmed again. The
            // code " = X " becomes "X", which undoes the "= " prefix that SetWordFormula writes.
            sFormula = sFormula.Trim();
            if (sFormula[0] == '=')
            {
                sFormula = sFormula.Remove(0, 1);
                sFormula = sFormula.Trim();
            }

            // FromString may return null, and callers test for that before using the result.
            return WordNeonFormula.FromString(sFormula);
        }

        //-----------------------------------------------------
        private static void SetWordFormula(O.Field oField, WordNeonFormula oWordFormula)
        {
            // Format full formula string.
            string sNeonFormula = oWordFormula.ToString();
            // The whole field code is replaced. Anything in the code that WordNeonFormula does not
            // serialize is lost on each write.
            oField.Code.Text = $"= {sNeonFormula}";
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SetFormulaValue(object oCell, string sValue, UiDataPoint.Type eType)
        {
            // Only the field result is changed, and the field code stays as it is. The field is
            // then locked so that a Word field update does not recompute the result and overwrite
            // the written value.
            O.Field oField = oCell as O.Field;
            oField.Result.Text = sValue;
            oField.Locked = true;
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SetNeonFormula(object oRange, UiDataPoint oNeonFormula, string sSaveData)
        {
            // Reads the existing formula so its number format and unformatted value survive when
            // the data point is replaced. A field whose code does not parse starts from a fresh
            // formula, so its old code is discarded.
            O.Field oField = oRange as O.Field;

            // Extract text format.
            WordNeonFormula oWordFormula = GetWordFormula(oField);
            if (oWordFormula.IsNull())
            {
                oWordFormula = new WordNeonFormula();
            }

            // Write data point.
            oWordFormula.NeonFormula = oNeonFormula;

            // Write new formula.
            SetWordFormula(oField, oWordFormula);
        }

        //-----------------------------------------------------
        //-----------------------------------------------------
        object ISpotlightCommon.CreateNewFormula(object oShape, bool bBold, UiDataPoint.Type eShapeType)
        {
            // The dynamic cast binds to CreateNewShape at runtime, so the argument must be an
            // O.Range or null when the call is made.
            return CreateNewShape((dynamic)oShape, bBold, eShapeType);
        }

        //-----------------------------------------------------
        public static O.Field CreateNewShape(O.Range oInsertionRange, bool bBold, UiDataPoint.Type eShapeType, Microsoft.Office.Core.MsoAutoSize eAutoSize = Microsoft.Office.Core.MsoAutoSize.msoAutoSizeShapeToFitText, int iLeft = 100, int iTop = 100, int iWidth = 50, int iHeight = 20)
        {
            // A null range inserts the field at the current selection.
            if (oInsertionRange == null)
            {
                oInsertionRange = ThisAddIn.m_oApplication.Selection.Range;
            }

            // Insert formula field at Selection position.
            O.Field oField = ThisAddIn.m_oApplication.ActiveDocument.Fields.Add(oInsertionRange, O.WdFieldType.wdFieldExpression, "Spotlight Formula");
            // Zeroes the spacing before and after the result's paragraph and turns automatic
            // spacing off, so the new field adds no vertical gaps.
            oField.Result.ParagraphFormat.SpaceBeforeAuto = 0;
            oField.Result.ParagraphFormat.SpaceBefore = 0;
            oField.Result.ParagraphFormat.SpaceAfterAuto = 0;
            oField.Result.ParagraphFormat.SpaceAfter = 0;

            System.Drawing.Color clrText = System.Drawing.Color.Black;
            // The text color depends on the type. MEMBER fields get dark gray, POV fields get a
            // fixed RGB color, and every other type gets black.
            switch (eShapeType)
            {
                case UiDataPoint.Type.MEMBER:
                    clrText = System.Drawing.Color.DarkGray;
                    break;
                case UiDataPoint.Type.POV:
                    clrText = System.Drawing.Color.FromArgb(0, 0x4a, 0x75, 0xa0);
                    break;
                default:
                    clrText = System.Drawing.Color.Black;
                    break;
            }

            // Change font color.
            oField.Result.Font.Color = (O.WdColor)ColorTranslator.ToOle(clrText);

            // Reset Shape font attributes to prevent cursor issues.
            oField.Result.Font.Size = 10;
            // Word's Font.Bold takes an integer, so the flag is passed as 1 or 0.
            oField.Result.Font.Bold = bBold ? 1 : 0;
            return oField;
        }

        //-----------------------------------------------------
        public static void ClearUnusedShape(O.Field oShape)
        {
            // Removes the field from the document and ignores a null argument.
            if (oShape != null)
            {
                oShape.Delete();
                oShape = null;
            }
        }

        //-----------------------------------------------------
        object ISpotlightCommon.CellParent(object oCell)
        {
            // A null cell yields null. Otherwise the cell is handled as a Range and its parent
            // object is returned.
            if (oCell == null)
            {
                return null;
            }

            // Forward.
            return (oCell as O.Range).Parent;
        }

        //-----------------------------------------------------
        string ISpotlightCommon.GetFormulaNumberFormat(object oCell)
        {
            // Returns an empty string when the field holds no readable formula, so callers need no
            // null check.
            O.Field oField = oCell as O.Field;
            WordNeonFormula oWordFormula = GetWordFormula(oField);
            if (oWordFormula.NotNull())
            {
                return oWordFormula.numberFormat;
            }
            return "";
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SetFormulaNumberFormat(object oCell, string sNumberFormat)
        {
            // Read, change and rewrite, as in SetNeonFormula. Only the number format changes, and
            // the data point and unformatted value are kept.
            O.Field oField = oCell as O.Field;

            // Extract text format.
            WordNeonFormula oWordFormula = GetWordFormula(oField);
            if (oWordFormula.IsNull())
            {
                oWordFormula = new WordNeonFormula();
            }

            // Write number format.
            oWordFormula.numberFormat = sNumberFormat;

            // Write back.
            SetWordFormula(oField, oWordFormula);
        }

        //-----------------------------------------------------
        string ISpotlightCommon.GetFormulaValue(object oCell)
        {
            O.Field oField = oCell as O.Field;
            // This is the text Word shows, which SetFormulaValue wrote. GetFormulaUnformattedValue
            // reads the raw value from the field code instead.
            return oField.Result.Text;
        }

        //-----------------------------------------------------
        string ISpotlightCommon.GetFormulaUnformattedValue(object oCell)
        {
            O.Field oField = oCell as O.Field;
            WordNeonFormula oWordFormula = GetWordFormula(oField);
            if (oWordFormula.NotNull())
            {
                // The unformatted value lives in the field code, so it survives even when the
                // displayed result text is changed.
                return oWordFormula.unformattedValue;
            }
            return "";
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SetFormulaUnformattedValue(object oCell, string sValue)
        {
            // Same read, change and rewrite step, touching only the unformatted value.
            O.Field oField = oCell as O.Field;

            // Extract text format.
            WordNeonFormula oWordFormula = GetWordFormula(oField);
            if (oWordFormula.IsNull())
            {
                oWordFormula = new WordNeonFormula();
            }

            // Write number format.
            oWordFormula.unformattedValue = sValue;

            // Write back.
            SetWordFormula(oField, oWordFormula);
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.MetadataManager_IsUpdateDisabled()
        {
            // Updates are disabled for every access state other than FORMULA_BASED_REPORTING.
            if (NeonGlobals.IsExcelFormulaBasedReportingEnabled() != NeonGlobals.EBRAccess.FORMULA_BASED_REPORTING)
            {
                // Any access state other than FORMULA_BASED_REPORTING reports updates as disabled.
                return true;
            }
            else
            {
                return false;
            }
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.MetadataManager_IsFormattedReportRun()
        {
            return false;
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.IsSubstVarsRun(ref List<NAS.SubVarRunInfo> oSubVars, ref string sDisplayOption)
        {
            // Both outputs are reset first, so callers get null and an empty string when there is
            // no storage. The display option is never filled in.
            oSubVars = null;
            sDisplayOption = "";
            NeonFormulasData oStorage = Storage.Read();
            // Because of the short-circuit, HasSubVars runs only when storage exists.
            return oStorage.NotNull() && oStorage.HasSubVars(ref oSubVars);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SetSubstVarRun(List<NAS.SubVarRunInfo> oSubVars)
        {
            // Without stored data nothing is written and no refresh is started.
            NeonFormulasData oStorage = Storage.Read();
            if (oStorage.IsNull())
            {
                return;
            }

            // Set.
            oStorage.SetSubVars(oSubVars);

            // Write back.
            Storage.Write(oStorage);

            // Refresh.
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                // InvokeAsync queues the refresh to run after this method returns, so it reads the
                // values just written. The SubVarRunFlag scope stays open only while the refresh
                // action runs.
                using (new SubVarRunFlag())
                {
                    Ribbon.OnButtonActionEx("PressRefresh");
                }
            });
        }

        //-----------------------------------------------------
        object ISpotlightCommon.GetRange(List<NeonFormulaManager.MetadataLocation> arCells)
        {
            throw new NotImplementedException();
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SelectRange(object oRange)
        {
            throw new NotImplementedException();
        }

        //-----------------------------------------------------
        public int GetWindowHWND(object oWindow)
        {
            // Forward.
            O.Window oWnd1 = oWindow as O.Window;
            // The argument must be an O.Window, whose native handle is returned.
            return oWnd1.Hwnd;
        }

        //-----------------------------------------------------
        void ISpotlightCommon.PasteFormulas(FormulasInfo oFormulasInfo)
        {
            Ribbon.PasteFormulas(oFormulasInfo);
        }

        //-----------------------------------------------------
        System.Drawing.Rectangle ISpotlightCommon.GetFormulaRect(object oCell, out bool bTableBased)
        {
            System.Drawing.Rectangle rcResult = new System.Drawing.Rectangle();
            O.Field oField = oCell as O.Field;
            if (oField.Result.Tables.Count > 0)
            {
                bTableBased = true;

                // When columns have mixed widths, the column index cannot be read, so X falls back
                // to the number of preceding fields on the line.
                if (CheckForMixedWidthColumn(oField))
                {
                    int iNumOfPrevFields = GetNumberOfPreviousFieldsInLine(oField);
                    rcResult.X = iNumOfPrevFields;
                }
                else
                {
                    rcResult.X = oField.Result.Columns.First.Index - 1;
                }

                // With mixed row heights, Y falls back to the line number of the result's first
                // character.
                if (CheckForMixedWidthRow(oField))
                {
                    rcResult.Y = (int)oField.Result.Information[O.WdInformation.wdFirstCharacterLineNumber];
                }
                else
                {
                    rcResult.Y = oField.Result.Rows.First.Index;
                }
            }
            else
            {
                bTableBased = false;

                int iNumOfPrevFields = GetNumberOfPreviousFieldsInLine(oField);
                rcResult.X = iNumOfPrevFields;

                rcResult.Y = (int)oField.Result.Information[O.WdInformation.wdFirstCharacterLineNumber];
            }

            return rcResult;
        }

        //-----------------------------------------------------
        private static bool CheckForMixedWidthColumn(O.Field oField)
        {
            // Returns true only when reading the first column throws a COMException, and that
            // exception is logged as a warning. A range with no columns returns false, and other
            // exception types are not caught.
            try
            {
                if (oField.Result.Columns.Count > 0)
                {
                    Column oCol = oField.Result.Columns[1]; // Will cause an exception if column widths are mixed.
                }
            }
            catch (System.Runtime.InteropServices.COMException exMixedColumns)
            {
                Logger.Log(exMixedColumns.ToString(), LogLevel.WARN);
                return true;
            }
            return false;
        }

        //-----------------------------------------------------
        private static bool CheckForMixedWidthRow(O.Field oField)
        {
            // Same test as CheckForMixedWidthColumn, applied to rows.
            try
            {
                if (oField.Result.Rows.Count > 0)
                {
                    O.Row oRow = oField.Result.Rows[1]; // Will cause an exception if Row heights are mixed.
                }
            }
            catch (System.Runtime.InteropServices.COMException exMixedRows)
            {
                Logger.Log(exMixedRows.ToString(), LogLevel.WARN);
                return true;
            }
            return false;
        }

        //-----------------------------------------------------
        private int GetNumberOfPreviousFieldsInLine(O.Field oField)
        {
            O.Range oRange = oField.Result;
            int iNumOfPrevFields = 0;

            int iCurrentLine = (int)oField.Result.Information[O.WdInformation.wdFirstCharacterLineNumber];
            for (O.Field oPrevField = oField.Previous; oPrevField != null; oPrevField = oPrevField.Previous)
            {
                if (iCurrentLine != (int)oPrevField.Result.Information[O.WdInformation.wdFirstCharacterLineNumber])
                {
                    break;
                }
                ++iNumOfPrevFields;
            }
            return iNumOfPrevFields;
        }

        //-----------------------------------------------------
        void ISpotlightCommon.ExecuteOfficeAutomation(Action funcScope)
        {
            // The using block ends the screen-update scope even if the action throws.
            using (new DisableScreenUpdates())
            {
                // Forward.
                funcScope();
            }
        }

        //-----------------------------------------------------
        void ISpotlightCommon.InsertEmbeddedDoc(string fileName)
        {
            // The progress scope is shown for the whole insertion and closes when the block ends.
            using (new ProgressScope(true, "Inserting Embedded Document..."))
            {
                Shapes shapes = ThisAddIn.m_oApplication.ActiveDocument.Shapes;
                // Type.Missing leaves the optional COM parameters at their defaults. Link and
                // display-as-icon are false, so the file content is embedded rather than linked
                // and is shown as content.
                object classType = Type.Missing;
                object fileName1 = fileName;
                object link = Microsoft.Office.Core.MsoTriState.msoFalse;
                object displayAsIcons = Microsoft.Office.Core.MsoTriState.msoFalse;
                object iconFileName = Type.Missing;
                object iconIndex = Type.Missing;
                object iconLabel = Type.Missing;
                object anchor = Type.Missing;
                object left = Type.Missing;
                object width = Type.Missing;
                object top = Type.Missing;
                object height = Type.Missing;
                // Setting the alternative text to EmbeddedDocShapeId tags the new shape so it can
                // be recognized later as an embedded document.
                Shape documentShape = shapes.AddOLEObject(
                    ref classType, ref fileName1, ref link, ref displayAsIcons,
                    ref iconFileName, ref iconIndex, ref iconLabel,
                    ref anchor, ref left, ref width, ref top, ref height); documentShape.AlternativeText = SpotlightCommon.Helpers.EmbeddedDocHelper.EmbeddedDocShapeId;
            }
        }

        bool ISpotlightCommon.IsEmbeddedDocument()
        {
            return false;
        }

        void ISpotlightCommon.AfterRefresh(object oPage, NeonFormulasData mapResponse)
        {
            // The dynamic argument picks the Storage.Write overload at runtime from oPage's actual
            // type.
            Storage.Write(mapResponse, (dynamic)oPage);
        }

        void ISpotlightCommon.OnRepoItemRenamed(UiObject uiObject, string sRenamedItemArtifactId)
        {
        }

        void ISpotlightCommon.ReactivateCurrentContext()
        {
            // Do nothing for word.
        }

        //-----------------------------------------------------
        void ISpotlightCommon.ShowRibbonDropdown(string sDropdownID, System.Drawing.Rectangle rcDropdown)
        {
            // Show document dropdown.
            if (sDropdownID == "RepositoryDropdown")
            {
                // Only the dropdown named "RepositoryDropdown" is handled, and any other ID is
                // ignored.
                SpotlightCommon.Helpers.ReportSharing.ShowDocumentDownloadDropdown(sDropdownID, rcDropdown);
            }
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.PageValueDelete(object oSheet, string sName)
        {
            throw new NotImplementedException();
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.DocumentValueDelete(object oDoc, string sName)
        {
            // The argument is cast to Document, and a non-Document argument reaches Storage as
            // null.
            return Storage.DeleteName(oDoc as O.Document, sName);
        }

        //-----------------------------------------------------
        string ISpotlightCommon.PageValueRead(object oSheet, string sName)
        {
            throw new NotImplementedException();
        }

        //-----------------------------------------------------
        string ISpotlightCommon.DocumentValueRead(object oDoc, string sName)
        {
            // Reads a named value from the document through Storage. The same cast rule as in
            // DocumentValueDelete applies.
            return Storage.Read(oDoc as O.Document, sName);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.PageValueWrite(object oDoc, string sName, string sValue)
        {
            throw new NotImplementedException();
        }

        //-----------------------------------------------------
        void ISpotlightCommon.DocumentValueWrite(object oDoc, string sName, string sValue)
        {
            // Writes a named value into the document through Storage.
            Storage.Write(oDoc as O.Document, sName, sValue);
        }

        //-----------------------------------------------------
        object ISpotlightCommon.OpenDocument(string sFileName)
        {
            // Returns the opened Document as an object, and callers pass that object back to
            // CloseDocument, SaveDocument and ActivateDocument.
            return Globals.ThisAddIn.Application.Documents.Open(sFileName);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.CloseDocument(object oDoc, bool bSaveChanges)
        {
            ((O._Document)(oDoc as O.Document)).Close(bSaveChanges);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SaveDocument(object oDoc)
        {
            (oDoc as O.Document).Save();
        }

        //-----------------------------------------------------
        void ISpotlightCommon.ActivateDocument(object oDoc)
        {
            (oDoc as O.Document).Activate();
        }

        //-----------------------------------------------------
        string ISpotlightCommon.GetActiveDocumentName()
        {
            // Throws instead of returning null when no active document is found.
            if (Globals.ThisAddIn.Application.ActiveDocument != null)
            {
                return Globals.ThisAddIn.Application.ActiveDocument.Name;
            }
            else
            {
                throw new Exception("No Active Document found");
            }
        }

        //-----------------------------------------------------
        void ISpotlightCommon.BlankOutData(object oDoc)
        {
            // Default implementation does nothing.
        }

        //-----------------------------------------------------
        string ISpotlightCommon.GetDocumentExtension(object /*Document*/ oDoc)
        {
            // Always "docx" without a leading dot, whatever the document's real format.
            return "docx";
        }

        //-----------------------------------------------------
        void ISpotlightCommon.SaveCopyAs(object oDoc, string sFileName)
        {
            O.Document oDocument = oDoc as O.Document;
            // A null or non-Document argument throws before anything is written.
            if ((oDoc as O.Document).IsNull())
            {
                throw new Exception("ISpotlightCommon.SaveCopyAs() - document is null");
            }

            ((System.Runtime.InteropServices.ComTypes.IPersistFile)oDocument).Save(sFileName, false);
        }

        void ISpotlightCommon.ActivateSpotlightRibbonTab()
        {
            Ribbon.ActivateSpotlightRibbonTab();
        }

        void ISpotlightCommon.SetFormulaValueColor(object oCell, Color clrValue)
        {
            // An empty color is treated as black, so a field always gets an explicit color.
            if (clrValue == System.Drawing.Color.Empty)
            {
                clrValue = System.Drawing.Color.Black;
            }

            (oCell as O.Field).Result.Font.Color = (O.WdColor)ColorTranslator.ToOle(clrValue);
        }

        //-----------------------------------------------------
        void ISpotlightCommon.BeforeExecute(object body, string url, string method)
        {
        }

        public void UpdateDataBlock(UiDataPoint oNewDataPoint)
        {
        }

        //-----------------------------------------------------
        ICommentsCommon ISpotlightCommon.Comments
        {
            // Returns the instance created with this object, so callers share its state.
            get { return m_oCommentsImpl; }
        }

        //-----------------------------------------------------
        IDataHistoryCommon ISpotlightCommon.DataHistory
        {
            get { return m_oDataHistoryIml; }
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.isReportSheetChanged
        {
            get { return false; }
            // The setter discards the value, so the getter always reports false.
            set { }
        }

        //-----------------------------------------------------
        bool ISpotlightCommon.isDesignFormattedReportSelectedInExcel
        {
            get { return false; }
        }

        //-----------------------------------------------------
        Dictionary<string, object> ISpotlightCommon.saveCascadeRangeValues
        {
            // A new empty dictionary is built on every read, so anything a caller adds to it is
            // not kept.
            get { return new Dictionary<string, object>(); }
        }
    }
//----------------------------------------------------------------------------------------
}
//----------------------------------------------------------------------------------------
