/*
 * Tests the Word add-in through ISpotlightCommon, started by Host.StartWord with one blank
 * document that the constructor keeps. In Word a formula cell is an expression field. AddFormula
 * creates one at the caret, writes its NEON formula and value, then moves the caret behind the
 * field result so text typed next follows it. The tests cover finding fields across the document,
 * a range or the caret, field font and spacing, number format and unformatted value in the field
 * code, field positions in and out of tables, document values, substitution variables, documents,
 * embedding, pasting from Excel with refresh, and window control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using SpotlightCommon;
using SpotlightCommon.Helpers;
using SpotlightCommon.Helpers.CopyPaste;
using SpotlightCommon.Hooks;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Tests
{
    public class WordTests
    {
        private readonly Word.Application m_oApplication;
        private readonly Word.Document m_oDocument;
        private readonly ISpotlightCommon m_oCommon;

        public WordTests()
        {
            m_oApplication = Host.StartWord();
            m_oDocument = m_oApplication.ActiveDocument;
            m_oCommon = SpotlightCommonCF.Get;
        }

        // A formula field with its value at the caret, which then moves behind it.
        private Word.Field AddFormula(UiDataPoint oDataPoint, string sValue)
        {
            // A null target with false creates the field at the current selection.
            var oField = (Word.Field)m_oCommon.CreateNewFormula(null, false, oDataPoint.GetFormulaType());
            m_oCommon.SetNeonFormula(oField, oDataPoint, "");
            m_oCommon.SetFormulaValue(oField, sValue, oDataPoint.GetFormulaType());
            // Collapsing the selection to the end of the result makes the next text or field go
            // after this one.
            m_oApplication.Selection.SetRange(oField.Result.End, oField.Result.End);
            return oField;
        }

        [Fact]
        public void ListNeonFormulasFindsFormulaFieldsOfTheDocumentTheSelectionOrTheCaret()
        {
            Word.Selection oSelection = m_oApplication.Selection;
            oSelection.TypeText("Revenue ");
            Word.Field oData = AddFormula(Host.Revenue, "1200");
            oSelection.TypeText(" in ");
            Word.Field oMember = AddFormula(Host.East, "East and West");
            oSelection.TypeText(". Page ");
            // A PAGE field and a plain "1+2" expression field are added so the search must skip
            // fields that carry no NEON formula.
            m_oDocument.Fields.Add(oSelection.Range, Word.WdFieldType.wdFieldPage).Result.Text = "1";
            oSelection.TypeText(" ");
            m_oDocument.Fields.Add(oSelection.Range, Word.WdFieldType.wdFieldExpression, "1+2").Result.Text = "3";

            Assert.Equal(new object[] { oData, oMember }, Host.Found(null));
            Assert.Equal(new object[] { oMember }, Host.Found(null, UiDataPoint.Type.MEMBER));
            // A range ending at oData's result end excludes oMember.
            Assert.Equal(new object[] { oData }, Host.Found(m_oDocument.Range(0, oData.Result.End)));
            // A caret inside a one-word result is found through its word, inside a longer one
            // through its sentence.
            Assert.Equal(new object[] { oData }, Host.Found(m_oDocument.Range(oData.Result.Start + 1, oData.Result.Start + 1)));
            // Start + 1 puts the caret one character inside the result rather than on its edge.
            Assert.Equal(new object[] { oMember }, Host.Found(m_oDocument.Range(oMember.Result.Start + 1, oMember.Result.Start + 1)));
        }

        [Fact]
        public void CreateNewFormulaInsertsAnExpressionFieldAtTheSelection()
        {
            m_oApplication.Selection.TypeText("Total: ");
            var oField = (Word.Field)m_oCommon.CreateNewFormula(null, true, UiDataPoint.Type.POV);
            // "Total: " is 7 characters long, so the field result starts at position 7.
            Assert.Equal((Word.WdFieldType.wdFieldExpression, 7), (oField.Type, oField.Result.Start));
            Word.Font oFont = oField.Result.Font;
            // A POV formula gets 10-point bold text in its own colour.
            Assert.Equal((10f, 1, (Word.WdColor)ColorTranslator.ToOle(Color.FromArgb(0x4a, 0x75, 0xa0))), (oFont.Size, oFont.Bold, oFont.Color));
            Word.ParagraphFormat oFormat = oField.Result.ParagraphFormat;
            // Space before and after are zeroed and their automatic options off.
            Assert.Equal((0f, 0, 0f, 0), (oFormat.SpaceBefore, oFormat.SpaceBeforeAuto, oFormat.SpaceAfter, oFormat.SpaceAfterAuto));
        }

        [Fact]
        public void FormulaNumberFormatAndUnformattedValueKeepEachOtherInTheFieldCode()
        {
            var oField = (Word.Field)m_oCommon.CreateNewFormula(null, false, UiDataPoint.Type.DATA);
            // Number format and unformatted value are set before the formula and still read back
            // afterwards, so writing the formula keeps them.
            m_oCommon.SetFormulaNumberFormat(oField, "0.0");
            m_oCommon.SetFormulaUnformattedValue(oField, "12.5");
            m_oCommon.SetNeonFormula(oField, Host.Revenue, "");
            m_oCommon.SetFormulaValue(oField, "12.5", UiDataPoint.Type.DATA);
            m_oCommon.SetFormulaValueColor(oField, Color.Empty);

            // The field code starts with "= {", and the field ends up locked.
            Assert.StartsWith("= {", oField.Code.Text);
            Assert.True(m_oCommon.IsFormulaCell(oField, out UiDataPoint oDataPoint));
            Assert.Equal("Revenue", oDataPoint.members["Account"]);
            Assert.Equal(("0.0", "12.5", "12.5", true), (m_oCommon.GetFormulaNumberFormat(oField), m_oCommon.GetFormulaUnformattedValue(oField), m_oCommon.GetFormulaValue(oField), oField.Locked));
            // Color.Empty resets the result colour to black.
            Assert.Equal(Word.WdColor.wdColorBlack, oField.Result.Font.Color);

            // Replacing the code with a plain expression makes the field no formula cell and
            // blanks both values, so they are read from the field code.
            oField.Code.Text = "= 1+2";
            Assert.False(m_oCommon.IsFormulaCell(oField, out oDataPoint));
            Assert.Equal(("", ""), (m_oCommon.GetFormulaNumberFormat(oField), m_oCommon.GetFormulaUnformattedValue(oField)));
        }

        [Fact]
        public void FormulaRectIsFieldAndLineOutsideATableAndColumnAndRowInside()
        {
            Word.Selection oSelection = m_oApplication.Selection;
            AddFormula(Host.East, "East");
            oSelection.TypeText(" ");
            Word.Field oSecond = AddFormula(Host.East, "East");
            oSelection.TypeText("\r");
            Word.Field oThird = AddFormula(Host.Revenue, "1");
            Assert.Equal(new Rectangle(1, 1, 0, 0), m_oCommon.GetFormulaRect(oSecond, out bool bTableBased));
            Assert.False(bTableBased);
            Assert.Equal(new Rectangle(0, 2, 0, 0), m_oCommon.GetFormulaRect(oThird, out bTableBased));

            oSelection.TypeText("\r");
            // The caret goes to the start of the cell in row 2, column 3 of a new 2 by 3 table,
            // which gives (2, 2) with bTableBased true.
            Word.Range oCell = m_oDocument.Tables.Add(oSelection.Range, 2, 3).Cell(2, 3).Range;
            oSelection.SetRange(oCell.Start, oCell.Start);
            Assert.Equal(new Rectangle(2, 2, 0, 0), m_oCommon.GetFormulaRect(AddFormula(Host.Revenue, "5"), out bTableBased));
            Assert.True(bTableBased);
        }

        [Fact]
        public void DocumentValuesKeepOneCustomXmlPartAndOnePropertyEach()
        {
            m_oCommon.DocumentValueWrite(m_oDocument, "Key", "one");
            // The second write replaces the first, and a value with characters that XML must
            // escape reads back unchanged.
            m_oCommon.DocumentValueWrite(m_oDocument, "Key", "two <&>");
            Assert.Equal("two <&>", m_oCommon.DocumentValueRead(m_oDocument, "Key"));
            // However often the key is written, one custom XML part and one custom property
            // remain.
            Assert.Equal((1, 1), (((CustomXMLParts)m_oDocument.CustomXMLParts).Count, (int)m_oDocument.CustomDocumentProperties.Count));
            Assert.True(m_oCommon.DocumentValueDelete(m_oDocument, "Key"));
            Assert.False(m_oCommon.DocumentValueDelete(m_oDocument, "Key"));
            // Unlike PowerPoint's "", a deleted document value reads back as null here, and its
            // XML part is gone.
            Assert.Null(m_oCommon.DocumentValueRead(m_oDocument, "Key"));
            Assert.Equal(0, ((CustomXMLParts)m_oDocument.CustomXMLParts).Count);
        }

        [Fact]
        public void SubstitutionVariablesAreStoredWithTheDocumentsFormulaCache()
        {
            System.Collections.Generic.List<SubVarRun.SubVarRunInfo> listSubVars = null;
            string sDisplayOption = null;
            m_oCommon.SetSubstVarRun(Host.Month("Feb"));
            // As in PowerPoint, the variables count only once a formula cache exists and they are
            // set again.
            Assert.False(m_oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption));

            var oData = new NeonFormulasData();
            oData.m_mapValues["=NEON({})"] = "1";
            m_oCommon.AfterRefresh(m_oCommon.CellParent(m_oCommon.Selection), oData);
            // The refresh it queues goes through WPF's Dispatcher, which Mono does not implement.
            Record.Exception(() => m_oCommon.SetSubstVarRun(Host.Month("Feb")));
            Assert.True(m_oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption));
            Assert.Equal(("Feb", ""), (listSubVars.Single().value, sDisplayOption));
            // The cache is stored with the document, not a page.
            Assert.Equal("1", WordAddin.Helpers.Storage.Read(m_oDocument).m_mapValues["=NEON({})"]);
        }

        [Fact]
        public void DocumentsOpenActivateSaveCopyAndClose()
        {
            string sFile = Host.TempFile("Letter.docx");
            File.WriteAllText(sFile, "Dear reader\r");
            var oLetter = (Word.Document)m_oCommon.OpenDocument(sFile);
            // Word reports the name with its extension.
            Assert.Equal(("Letter.docx", "docx"), (m_oCommon.GetActiveDocumentName(), m_oCommon.GetDocumentExtension(oLetter)));
            m_oCommon.ActivateDocument(m_oDocument);
            Assert.Same(m_oDocument, m_oCommon.ActiveDocument);

            oLetter.Range(0, 0).Text = "Hello. ";
            m_oCommon.SaveDocument(oLetter);
            // SaveDocument writes the text inserted at position 0 in front of the original
            // content.
            Assert.Equal("Hello. Dear reader\r", File.ReadAllText(sFile));
            m_oCommon.SaveCopyAs(oLetter, sFile + ".copy");
            Assert.Equal("Hello. Dear reader\r", File.ReadAllText(sFile + ".copy"));
            // A null document makes SaveCopyAs throw a plain Exception with this message.
            Assert.Equal("ISpotlightCommon.SaveCopyAs() - document is null", Assert.Throws<Exception>(() => m_oCommon.SaveCopyAs(null, sFile)).Message);
            m_oCommon.CloseDocument(oLetter, false);
            // Closing without saving leaves only the constructor's document open.
            Assert.Equal(1, m_oApplication.Documents.Count);
        }

        [Fact]
        public void InsertEmbeddedDocAddsAMarkedOleShape()
        {
            string sFile = Host.TempFile("Deck.pptx");
            File.WriteAllText(sFile, "");
            m_oCommon.InsertEmbeddedDoc(sFile);
            // The embedded file becomes the document's only shape, marked by EmbeddedDocShapeId.
            Assert.Equal(EmbeddedDocHelper.EmbeddedDocShapeId, m_oDocument.Shapes.Cast<Word.Shape>().Single().AlternativeText);
        }

        [Fact]
        public void PastedFormulasAreRefreshedFromTheServer()
        {
            var oFormulas = new FormulasInfo { m_eSourceOfficeApp = OfficeApp.Excel };
            oFormulas.m_listFormulas.Add(new FormulaInfo { m_sFormula = Host.East.ToNeonFormula(true), m_sValue = "East", m_iColumn = 1 });
            oFormulas.m_listFormulas.Add(new FormulaInfo { m_sFormula = "Total", m_sValue = "Total", m_iRow = 1 });
            // Three cells: East at column 1 of row 0, a "Total" text at row 1 column 0, and
            // Revenue with a number format at row 1 column 1.
            oFormulas.m_listFormulas.Add(new FormulaInfo { m_sFormula = Host.Revenue.ToNeonFormula(true), m_sValue = "0", m_sNumberFormat = "#,##0.00", m_iRow = 1, m_iColumn = 1 });
            m_oCommon.PasteFormulas(oFormulas);
            // The pasted text is the two formula values split by a paragraph mark; the "Total"
            // entry does not appear.
            Assert.Equal("East\r0", m_oDocument.Content.Text);

            Host.PressRefresh();
            // Refresh replaces 0 with the server's 1200.5 formatted as "1,200.50", and the
            // document cache keeps the same text.
            Assert.Equal("East\r1,200.50", m_oDocument.Content.Text);
            Assert.Equal("1,200.50", WordAddin.Helpers.Storage.Read(m_oDocument).m_mapValues[Host.Revenue.ToNeonFormula(true)]);
        }

        [Fact]
        public void MainWindowAndRepositoryDropdownWork()
        {
            var hWnd = (IntPtr)m_oApplication.ActiveWindow.Hwnd;
            // Hwnd is the active window's handle as a long.
            Assert.Equal(hWnd.ToInt64(), m_oCommon.Hwnd);
            // Disabling with false for the second flag still adds the window to DisabledWindows.
            m_oCommon.EnableMainWnd(false, false);
            Assert.Contains(hWnd, NativeMethods.DisabledWindows);
            NativeMethods.ForegroundWindow = IntPtr.Zero;
            m_oCommon.EnableMainWnd(true, true);
            Assert.Equal((false, hWnd), (NativeMethods.DisabledWindows.Contains(hWnd), NativeMethods.ForegroundWindow));
            // Screen updating is off only while the action runs and is restored afterwards.
            m_oCommon.ExecuteOfficeAutomation(() => Assert.False(m_oApplication.ScreenUpdating));
            Assert.True(m_oApplication.ScreenUpdating);

            m_oCommon.ShowRibbonDropdown("RepositoryDropdown", new Rectangle(0, 0, 1, 1));
            Host.Choose("Monthly Letter.docx");
            // Choosing a repository entry opens it as the active document, whose text is checked.
            Assert.Equal("Dear reader,\rRevenue grew in March.\r", m_oApplication.ActiveDocument.Content.Text);
        }
    }
}
