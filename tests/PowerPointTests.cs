/*
 * Tests the PowerPoint add-in through the ISpotlightCommon object that SpotlightCommonCF.Get
 * returns after Host.StartPowerPoint has started the add-in. xUnit creates a new instance for each
 * test, so every test begins with a freshly started add-in and no open presentation. Here a
 * formula cell is a shape: AddFormula creates one and writes its NEON formula, and the tests check
 * its text, name and tags, how formulas are found on slides and in groups, and how refresh fills
 * them and stores the response on the slide. Other tests cover ImportCells through the automation
 * object, page and document values, substitution variables, documents, embedding, ribbon and
 * window calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using SpotlightCommon;
using SpotlightCommon.Helpers;
using SpotlightCommon.Helpers.CopyPaste;
using SpotlightCommon.Hooks;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Tests
{
    public class PowerPointTests
    {
        private readonly PowerPoint.Application m_oApplication;
        private readonly PPTAddIn.ThisAddIn m_oAddIn;
        /// <summary>
        /// Read only after the add-in has started in the constructor, which is why it is assigned
        /// second there.
        /// </summary>
        private readonly ISpotlightCommon m_oCommon;

        public PowerPointTests()
        {
            m_oApplication = Host.StartPowerPoint(out m_oAddIn);
            m_oCommon = SpotlightCommonCF.Get;
        }

        private void Import(string sCellsInfo)
        {
            ((ISpotlightPPT)m_oAddIn.GetAutomationObject()).ImportCells(sCellsInfo);
        }

        private void Import(bool bUseActiveDocument, FormulaInfo oFormula)
        {
            // Wraps one formula into a cells info named "Grid"; the flag decides between a new
            // presentation (false) and a slide added to the active one (true), as the next two
            // tests show.
            Import(JsonConvert.SerializeObject(new ImportCellsInfo { m_bUseActiveDocument = bUseActiveDocument, m_sName = "Grid", m_listFormulas = new List<FormulaInfo> { oFormula } }));
        }

        private PowerPoint.Slide NewSlide(PowerPoint.Presentation oPresentation = null)
        {
            // With no presentation passed, a new one is added each call, so two calls without an
            // argument give two presentations.
            oPresentation = oPresentation ?? m_oApplication.Presentations.Add();
            // Inserts at index 1 with the first custom layout of the first design; that layout's
            // placeholder is the Shapes[1] a later test uses as a shape with no formula.
            return oPresentation.Slides.AddSlide(1, oPresentation.Designs[1].SlideMaster.CustomLayouts[1]);
        }

        private PowerPoint.Shape AddFormula(UiDataPoint oDataPoint)
        {
            // A null target with false asks for a brand-new shape whose type comes from the data
            // point; the formula is then written with an empty third argument.
            var oShape = (PowerPoint.Shape)m_oCommon.CreateNewFormula(null, false, oDataPoint.GetFormulaType());
            m_oCommon.SetNeonFormula(oShape, oDataPoint, "");
            return oShape;
        }

        [Fact]
        public void ImportCellsPlacesOneTextBoxAFormulaOnANewLastSlide()
        {
            // Row 2 and column 1 of the imported cell end up as the Left 50 and Top 40 checked
            // below, and the value "120" is both the text and the tail of the shape name.
            Import(false, new FormulaInfo { m_sFormula = Host.Revenue.ToNeonFormula(true), m_sValue = "120", m_sNumberFormat = "0.0", m_iRow = 2, m_iColumn = 1 });

            PowerPoint.Slide oSlide = m_oApplication.ActivePresentation.Slides[1];
            Assert.Equal("Grid", oSlide.Name);
            PowerPoint.Shape oShape = oSlide.Shapes.Cast<PowerPoint.Shape>().Single();
            Assert.Equal(("Data: 120", "120", 50f, 40f), (oShape.Name, oShape.TextFrame.TextRange.Text, oShape.Left, oShape.Top));
            Assert.Equal(Host.Revenue.ToNeonFormula(true), oShape.AlternativeText);
            // The number format and unformatted value travel in shape tags, not in the visible
            // text.
            Assert.Equal(("0.0", "120"), (oShape.Tags["NumberFormat"], oShape.Tags["UnformattedValue"]));
        }

        [Fact]
        public void ImportCellsAddsTheSlideToTheActivePresentationWhenAsked()
        {
            NewSlide();
            // With true, the import adds its slide behind the existing one, so the count stays 1
            // and "Grid" is Slides[2].
            Import(true, new FormulaInfo { m_sFormula = Host.East.ToNeonFormula(true), m_sValue = "East" });
            Assert.Equal(1, m_oApplication.Presentations.Count);
            Assert.Equal("Grid", m_oApplication.ActivePresentation.Slides[2].Name);
        }

        [Theory]
        [InlineData("test-token", "")]
        [InlineData("test-token", "{")]
        [InlineData("", "{\"m_sName\":\"Grid\"}")]
        public void ImportCellsNotifiesAndCreatesNothingWhenSignedOutOrUnparsable(string sToken, string sCellsInfo)
        {
            // The token is set after start, so only the third row runs signed out; the first two
            // are signed in but fail parsing. In all three the newest open form must be the notice
            // titled "PowerPoint Add-in".
            NeonGlobals.authToken = sToken;
            Import(sCellsInfo);
            Assert.Equal(0, m_oApplication.Presentations.Count);
            Assert.Equal("PowerPoint Add-in", Host.OpenForm<Form>().Text);
        }

        [Fact]
        public void ListNeonFormulasScansTheSlideTheSelectionAndGroupsOneLevelDeep()
        {
            NewSlide();
            PowerPoint.Shape oData = AddFormula(Host.Revenue), oMember = AddFormula(Host.East);
            // A null selection scans the whole slide and returns shapes in the order they were
            // added.
            Assert.Equal(new object[] { oData, oMember }, Host.Found(null));
            // The type filter keeps only the MEMBER formula.
            Assert.Equal(new object[] { oMember }, Host.Found(null, UiDataPoint.Type.MEMBER));
            // Before any shape is selected, the selection yields both formulas, as the whole slide
            // does.
            Assert.Equal(new object[] { oData, oMember }, Host.Found(m_oCommon.Selection));
            oData.Select();
            Assert.Equal(new object[] { oData }, Host.Found(m_oCommon.Selection));

            // msoFalse adds the shape to the current selection instead of replacing it, so both
            // are grouped next.
            oMember.Select(MsoTriState.msoFalse);
            PowerPoint.Shape oGroup = m_oApplication.ActiveWindow.Selection.ShapeRange.Group();
            // Both formulas are still found once grouped, so the slide scan enters groups.
            Assert.Equal(new object[] { oData, oMember }, Host.Found(null));
            oMember.Select();
            // Selecting one shape inside the group returns only that shape, not the group's other
            // member.
            Assert.Equal(new object[] { oMember }, Host.Found(m_oCommon.Selection));

            // A group inside a group is passed on as one shape, which holds no formula.
            AddFormula(Host.East).Select();
            // The outer group now holds the new formula and the earlier group; only the new
            // formula sits one level down, so the scan finds one shape instead of three.
            oGroup.Select(MsoTriState.msoFalse);
            m_oApplication.ActiveWindow.Selection.ShapeRange.Group();
            Assert.Single(Host.Found(null));
            // A null cell is not a formula cell.
            Assert.False(m_oCommon.IsFormulaCell(null, out UiDataPoint oNone));
        }

        [Fact]
        public void CreateNewFormulaReplacesAShapeWithoutFormulaBy10PointTextColouredByType()
        {
            PowerPoint.Slide oSlide = NewSlide();
            PowerPoint.Shape oPlaceholder = oSlide.Shapes[1];
            // The placeholder holds no formula, so with true it is removed and a new shape takes
            // its place.
            var oShape = (PowerPoint.Shape)m_oCommon.CreateNewFormula(oPlaceholder, true, UiDataPoint.Type.MEMBER);
            Assert.DoesNotContain(oPlaceholder, oSlide.Shapes.Cast<PowerPoint.Shape>());
            PowerPoint.Font oFont = oShape.TextFrame2.TextRange.Font;
            // A MEMBER formula gets 10-point bold DarkGray text.
            Assert.Equal((10f, MsoTriState.msoTrue, ColorTranslator.ToOle(Color.DarkGray)), (oFont.Size, oFont.Bold, oFont.Fill.ForeColor.RGB));

            m_oCommon.SetNeonFormula(oShape, Host.East, "");
            // Once the shape holds a formula, CreateNewFormula with it leaves it on the slide.
            m_oCommon.CreateNewFormula(oShape, false, UiDataPoint.Type.POV);
            Assert.Contains(oShape, oSlide.Shapes.Cast<PowerPoint.Shape>());
        }

        [Fact]
        public void FormulaShapeKeepsItsValueNumberFormatColourAndPosition()
        {
            NewSlide();
            PowerPoint.Shape oShape = AddFormula(Host.East);
            m_oCommon.SetFormulaValue(oShape, "East", UiDataPoint.Type.MEMBER);
            // The second call changes the text to "East, West", while the shape name checked below
            // stays "Member: East".
            m_oCommon.SetFormulaValue(oShape, "East, West", UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER);
            m_oCommon.SetFormulaNumberFormat(oShape, "0.00");
            m_oCommon.SetFormulaUnformattedValue(oShape, "1.5");
            // Color.Empty resets the text colour, read back as black below.
            m_oCommon.SetFormulaValueColor(oShape, Color.Empty);

            Assert.True(m_oCommon.IsFormulaCell(oShape, out UiDataPoint oDataPoint));
            Assert.Equal("East", oDataPoint.members["Region"]);
            Assert.Equal(("Member: East", "East, West", "0.00", "1.5"),
                (oShape.Name, m_oCommon.GetFormulaValue(oShape), m_oCommon.GetFormulaNumberFormat(oShape), m_oCommon.GetFormulaUnformattedValue(oShape)));
            Assert.Equal(ColorTranslator.ToOle(Color.Black), oShape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB);
            // A shape created with no target reports (100, 100, 50, 20), and bTableBased is false
            // because it is not in a table.
            Assert.Equal(new Rectangle(100, 100, 50, 20), m_oCommon.GetFormulaRect(oShape, out bool bTableBased));
            Assert.False(bTableBased);
        }

        [Fact]
        public void FormulaManagerDropdownSelectsTheChosenFormula()
        {
            NewSlide();
            PowerPoint.Shape oData = AddFormula(Host.Revenue), oMember = AddFormula(Host.East);
            oData.Select();
            oMember.Select(MsoTriState.msoFalse);
            // The dropdown lists the formulas of the selected shapes by their formula text, and
            // choosing one narrows the selection to its shape.
            NeonFormulaManager.ShowFormulaManagerDropdown(new Rectangle(10, 10, 1, 1));
            Host.Choose(Host.East.ToNeonFormula(true));
            Assert.Equal(new[] { oMember }, m_oApplication.ActiveWindow.Selection.ShapeRange.Cast<PowerPoint.Shape>());
        }

        [Fact]
        public void MemberSelectorChoicesAreWrittenByUpdateCell()
        {
            NewSlide();
            UiDataPoint oDataPoint = Host.DataPoint(UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER, "Region=East");
            PowerPoint.Shape oShape = AddFormula(oDataPoint);
            // Stays null unless the dropdown calls its close callback, so the later assertion
            // shows the callback ran with true.
            bool? bClosed = null;
            // As HooksImpl opens it for a multiple-member formula, then writes the choice back.
            MemberSelectorTreeDlg.DisplayDropdown("Sales", "Region", "East", null, new Rectangle(0, 0, 1, 1), MemberSelectorTreeDlg.SubVarDisplay.RibbonToolbarCustom,
                null, bChosen => bClosed = bChosen, "", true, true, null, listChosen => oDataPoint.selection = listChosen, null, null, false);
            // Choosing two items hands the list to the selection callback, which stores it in
            // oDataPoint.selection; UpdateCell then writes it joined with ", ".
            Host.Choose("East", "West");
            NeonFormulaManager.UpdateCell(oShape, oDataPoint, "");
            Assert.True(bClosed);
            Assert.Equal("East, West", oShape.TextFrame.TextRange.Text);

            // Here oDataPoint.SetSelection is passed in a different argument and the other
            // callbacks are null; choosing only "West" replaces the earlier two-item selection.
            MemberSelectorTreeDlg.DisplayDropdown("Sales", "Region", "East", null, new Rectangle(0, 0, 1, 1), MemberSelectorTreeDlg.SubVarDisplay.RibbonToolbarCustom,
                oDataPoint.SetSelection, null, "", false, true, null, null, null, null, false);
            Host.Choose("West");
            NeonFormulaManager.UpdateCell(oShape, oDataPoint, "");
            Assert.Equal("West", oShape.TextFrame.TextRange.Text);
        }

        [Fact]
        public void PageAndDocumentValuesAreWrittenOverwrittenReadAndDeleted()
        {
            PowerPoint.Slide oSlide = NewSlide();
            m_oCommon.PageValueWrite(oSlide, "Key", "one");
            // Writing the same key twice keeps only the newer value.
            m_oCommon.PageValueWrite(oSlide, "Key", "two");
            Assert.Equal("two", m_oCommon.PageValueRead(oSlide, "Key"));
            Assert.True(m_oCommon.PageValueDelete(oSlide, "Key"));
            // Deleting returns true only while the key exists, so the second delete gives false.
            Assert.False(m_oCommon.PageValueDelete(oSlide, "Key"));

            PowerPoint.Presentation oPresentation = m_oApplication.ActivePresentation;
            m_oCommon.DocumentValueWrite(oPresentation, "Key", "deck");
            Assert.Equal("deck", m_oCommon.DocumentValueRead(oPresentation, "Key"));
            Assert.True(m_oCommon.DocumentValueDelete(oPresentation, "Key"));
            // A deleted document value reads back as "" in PowerPoint, where the Word tests get
            // null.
            Assert.Equal("", m_oCommon.DocumentValueRead(oPresentation, "Key"));
        }

        [Fact]
        public void SubstitutionVariablesAreStoredWithTheSlidesFormulaCache()
        {
            PowerPoint.Slide oSlide = NewSlide();
            List<SubVarRun.SubVarRunInfo> listSubVars = null;
            string sDisplayOption = null;
            m_oCommon.SetSubstVarRun(Host.Month("Feb"));
            // Before the slide has a formula cache, setting substitution variables leaves
            // IsSubstVarsRun false.
            Assert.False(m_oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption));

            var oData = new NeonFormulasData();
            oData.m_mapValues["=NEON({})"] = "1";
            // AfterRefresh stores a cache on the slide that holds the selection; the variables set
            // earlier are still not reported afterwards, so they must be set again.
            m_oCommon.AfterRefresh(m_oCommon.CellParent(m_oCommon.Selection), oData);
            Assert.False(m_oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption));
            // The refresh it queues goes through WPF's Dispatcher, which Mono does not implement.
            Record.Exception(() => m_oCommon.SetSubstVarRun(Host.Month("Feb")));
            Assert.True(m_oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption));
            // The single variable comes back with its name, value and an empty display option.
            Assert.Equal(("&Month", "Feb", ""), (listSubVars.Single().name, listSubVars.Single().value, sDisplayOption));
            // The cache given to AfterRefresh is what Storage.Read returns from the slide.
            Assert.Equal("1", PPTAddIn.Helpers.Storage.Read(oSlide).m_mapValues["=NEON({})"]);
        }

        [Fact]
        public void RefreshFillsEveryFormulaFromTheServerAndStoresTheResponseOnTheSlide()
        {
            PowerPoint.Slide oSlide = NewSlide();
            PowerPoint.Shape oData = AddFormula(Host.Revenue), oMember = AddFormula(Host.East);
            // With "#,##0.00", the server value 1200.5 is shown as "1,200.50" while the
            // unformatted value keeps "1200.5".
            m_oCommon.SetFormulaNumberFormat(oData, "#,##0.00");
            Host.PressRefresh();
            Assert.Equal(("1,200.50", "1200.5", "East"), (oData.TextFrame.TextRange.Text, m_oCommon.GetFormulaUnformattedValue(oData), oMember.TextFrame.TextRange.Text));
            // The slide cache stores the shown text under the formula's text as key.
            Assert.Equal("1,200.50", PPTAddIn.Helpers.Storage.Read(oSlide).m_mapValues[Host.Revenue.ToNeonFormula(true)]);
        }

        [Fact]
        public void RefreshReplacesSubstitutionVariablesAndMarksMissingValues()
        {
            PowerPoint.Slide oSlide = NewSlide();
            // The period member is the substitution variable "&Month", which only the run below
            // gives a value.
            PowerPoint.Shape oMonth = AddFormula(Host.DataPoint(UiDataPoint.Type.DATA, "Account=Revenue", "Period=&Month", "Region=West"));
            PowerPoint.Shape oMissing = AddFormula(Host.DataPoint(UiDataPoint.Type.DATA, "Account=Revenue", "Period=Dec", "Region=West"));
            // An empty cache is stored first so that the following SetSubstVarRun takes effect, as
            // shown in the previous test.
            m_oCommon.AfterRefresh(oSlide, new NeonFormulasData());
            Record.Exception(() => m_oCommon.SetSubstVarRun(Host.Month("Feb")));
            Host.PressRefresh();
            // "&Month" is replaced by Feb, giving 1010 for West, while the Dec formula gets no
            // value and shows "#N/A".
            Assert.Equal(("1010", "#N/A"), (oMonth.TextFrame.TextRange.Text, oMissing.TextFrame.TextRange.Text));
        }

        [Fact]
        public void DocumentsOpenActivateSaveCopyAndClose()
        {
            string sFile = Host.TempFile("Deck.pptx");
            // An empty file is enough for OpenDocument here.
            File.WriteAllText(sFile, "");
            PowerPoint.Presentation oUnsaved = m_oApplication.Presentations.Add();
            // An unsaved presentation is reported by its own Name.
            Assert.Equal(oUnsaved.Name, m_oCommon.GetActiveDocumentName());
            var oDeck = (PowerPoint.Presentation)m_oCommon.OpenDocument(sFile);
            // PowerPoint reports the name without extension, "Deck", while Word reports
            // "Letter.docx" in the same test.
            Assert.Equal(("Deck", "pptx"), (m_oCommon.GetActiveDocumentName(), m_oCommon.GetDocumentExtension(oDeck)));
            m_oCommon.ActivateDocument(oUnsaved);
            // ActivateDocument switches the active document back to the unsaved presentation.
            Assert.Same(oUnsaved, m_oCommon.ActiveDocument);

            NewSlide(oDeck).Name = "Saved slide";
            m_oCommon.SaveDocument(oDeck);
            // After SaveDocument, the file on disk begins with the new slide's name, showing the
            // save wrote the change.
            Assert.StartsWith("Saved slide", File.ReadAllText(sFile));
            m_oCommon.SaveCopyAs(oDeck, sFile + ".copy");
            Assert.True(File.Exists(sFile + ".copy"));
            oDeck.Slides[1].Name = "Closed slide";
            // true saves on close, so the renamed slide reaches the file.
            m_oCommon.CloseDocument(oDeck, true);
            Assert.StartsWith("Closed slide", File.ReadAllText(sFile));
            // false closes without saving; with no presentations left, the active document name is
            // "".
            m_oCommon.CloseDocument(oUnsaved, false);
            Assert.Equal(0, m_oApplication.Presentations.Count);
            Assert.Equal("", m_oCommon.GetActiveDocumentName());
        }

        [Fact]
        public void InsertEmbeddedDocAddsAMarkedOleShape()
        {
            PowerPoint.Slide oSlide = NewSlide();
            string sFile = Host.TempFile("Embedded.docx");
            File.WriteAllText(sFile, "text");
            m_oCommon.InsertEmbeddedDoc(sFile);
            // The new shape is read from the last index of the slide.
            PowerPoint.Shape oShape = oSlide.Shapes[oSlide.Shapes.Count];
            // The embedded shape is an OLE object marked by EmbeddedDocShapeId in its alternative
            // text.
            Assert.Equal((MsoShapeType.msoEmbeddedOLEObject, EmbeddedDocHelper.EmbeddedDocShapeId), (oShape.Type, oShape.AlternativeText));
        }

        [Fact]
        public void RibbonAndMainWindowReachOfficeAndWindows()
        {
            m_oCommon.RibbonInvalidate();
            // RibbonInvalidate invalidates these three controls, in this order.
            Assert.Equal(new[] { "SpotlightTab", "DataGroup", "PressRefresh" }, Host.RibbonUI.InvalidatedControls);
            m_oCommon.ActivateSpotlightRibbonTab();
            Assert.Equal("SpotlightTab", Host.RibbonUI.ActiveTab);

            // HWND is an integer, wrapped in IntPtr to compare with the recorded window handles.
            var hWnd = new IntPtr(m_oApplication.HWND);
            // Disabling adds the main window to DisabledWindows, and enabling removes it again.
            m_oCommon.EnableMainWnd(false, true);
            Assert.Contains(hWnd, NativeMethods.DisabledWindows);
            // Clearing the foreground first shows that enabling with true brings the main window
            // back to the front.
            NativeMethods.ForegroundWindow = IntPtr.Zero;
            m_oCommon.EnableMainWnd(true, true);
            Assert.DoesNotContain(hWnd, NativeMethods.DisabledWindows);
            Assert.Equal(hWnd, NativeMethods.ForegroundWindow);
            // The window is locked only while the action runs and unlocked afterwards.
            m_oCommon.ExecuteOfficeAutomation(() => Assert.Equal(hWnd, NativeMethods.LockedWindow));
            Assert.Equal(IntPtr.Zero, NativeMethods.LockedWindow);

            // Virtual keys 0 to 7 are undefined and not looked at.
            NativeMethods.KeyStates[7] = 0x80;
            Assert.False(PPTAddIn.Hooks.HooksImpl.IsAnyKeyDown());
            // 0x41 is the virtual key for the letter A, which is checked.
            NativeMethods.KeyStates[0x41] = 0x80;
            Assert.True(PPTAddIn.Hooks.HooksImpl.IsAnyKeyDown());
            // The key states are static, so they are cleared to keep later tests from seeing a key
            // held down.
            Array.Clear(NativeMethods.KeyStates, 0, 256);
        }

        [Fact]
        public void RepositoryDropdownOpensTheChosenDocument()
        {
            // Choosing a repository entry opens that document, which becomes the active
            // presentation.
            m_oCommon.ShowRibbonDropdown("RepositoryDropdown", new Rectangle(0, 0, 1, 1));
            Host.Choose("Quarterly Review.pptx");
            Assert.Equal("Quarterly Review.pptx", m_oApplication.ActivePresentation.Name);
        }
    }
}
