/*
 * Carries the shared ISpotlightCommon contract over to PowerPoint, where each formula "cell" is a
 * shape on a slide. The formula definition sits in the shape's AlternativeText, the shown value in
 * its text, and the number format and unformatted value are kept through Storage against the
 * shape. ListNeonFormulas picks the shapes to scan from the slide or the selection and hands each
 * one to CheckCell, which uses IsFormulaCell to parse and filter it. Slide and presentation values
 * go through Storage on their Tags. SetSubstVarRun writes the substitution variables back before
 * it queues a refresh. Several members return fixed values or do nothing in PowerPoint.
 */
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void

namespace PPTAddIn
{
	using ClickonceUpgradeInfra;
	using Microsoft.Office.Core;
	using Microsoft.Office.Interop.PowerPoint;
	using Microsoft.Office.Tools;
	using SpotlightCommon;
	using SpotlightCommon.Hooks;
	using SpotlightCommon.Helpers;
	using SpotlightCommon.Helpers.CopyPaste;
	using SpotlightCommon.UiApi;
	using SpotlightCommon.UI.Substitution_Variables.Run;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Threading;
	using PPTAddIn.Properties;
	using PPTAddIn.Helpers;
	using PowerPoint = Microsoft.Office.Interop.PowerPoint;

	public class PPTCommonImpl : ISpotlightCommon
	{
		#region ISpotlightCommon Properties
		long ISpotlightCommon.Hwnd => Globals.ThisAddIn.Application.HWND;
		bool ISpotlightCommon.ApplicationReady => true;
		string ISpotlightCommon.ProductName => Resources.Product_Name;
		object ISpotlightCommon.Application => Globals.ThisAddIn.Application;
		OfficeApp ISpotlightCommon.OfficeAppType => OfficeApp.POWERPOINT;
		#endregion

		#region ISpotlightCommon Methods
		void ISpotlightCommon.RibbonInvalidate()
		{
			Ribbon.invalidateControls(null);
		}

        void ISpotlightCommon.OnLogin()
		{
            // on login switch environment if required
            UpgradeHandler.HandleApplicationEnvironmentSwitch(null);
        }

		bool ISpotlightCommon.IsNeonExcelFormulasMode()
		{
			return true;
		}
		bool ISpotlightCommon.IsExcelFormulaBasedSaveEnabled()
		{
			// not supported in PowerPoint
			return false;
		}

		/// <summary>
		/// Turns input to the PowerPoint main window on or off through Win32 EnableWindow on its
		/// HWND. Focus moves only when enabling with bSetFocus set. Disabling never touches focus.
		/// </summary>
		void ISpotlightCommon.EnableMainWnd(bool bEnable, bool bSetFocus)
		{
			if (bEnable)
			{
				NativeMethods.EnableWindow(new IntPtr(ThisAddIn.m_oApplication.HWND), true);
				// entering the Spotlight Client set
				// the focus on it
				if (bSetFocus)
					ActivateMainWnd();
			}
			else
				NativeMethods.EnableWindow(new IntPtr(ThisAddIn.m_oApplication.HWND), false);
		}
		void ISpotlightCommon.ActivateMainWnd()
		{
			ActivateMainWnd();
		}
		/// <summary>
		/// Static, so other code can bring PowerPoint to the foreground without holding an
		/// ISpotlightCommon reference.
		/// </summary>
		public static void ActivateMainWnd()
		{
			NativeMethods.SetForegroundWindow(new IntPtr(ThisAddIn.m_oApplication.HWND));
		}
		/// <summary>
		/// Unlike ActiveDocument this has no try/catch, so any COM error raised by ActiveWindow
		/// reaches the caller.
		/// </summary>
		object ISpotlightCommon.Selection => ThisAddIn.m_oApplication.ActiveWindow.Selection;
		object ISpotlightCommon.ActiveDocument
		{
			get
			{
				// ActivePresentation raises a COM error when no presentation is open. The catch
				// turns that into a null result.
				try
				{
					return ThisAddIn.m_oApplication.ActivePresentation;
				}
				catch (Exception) { }
				return null;
			}
		}
		CustomTaskPaneCollection ISpotlightCommon.CustomTaskPanes => Globals.ThisAddIn.CustomTaskPanes;
		string ISpotlightCommon.OfficeAppVersion => Globals.ThisAddIn.Application.Version;

		private CommentsImpl m_oCommentsImpl = new CommentsImpl();
		ICommentsCommon ISpotlightCommon.Comments
		{
			get { return m_oCommentsImpl; }
		}

		private DataHistoryImpl m_oDataHistoryIml = new DataHistoryImpl();
		IDataHistoryCommon ISpotlightCommon.DataHistory
		{
			get { return m_oDataHistoryIml; }
		}
		/// <summary>
		/// Fixed stubs: the setter throws the value away, and saveCascadeRangeValues builds a new
		/// empty dictionary on every get, so anything added to it is lost.
		/// </summary>
		bool ISpotlightCommon.isReportSheetChanged { get { return false; } set { } }
		bool ISpotlightCommon.isDesignFormattedReportSelectedInExcel { get { return false; } }
		Dictionary<string, object> ISpotlightCommon.saveCascadeRangeValues { get { return new Dictionary<string, object>(); } }

		#endregion

		#region Formulas

		//-----------------------------List neon formulas
		List<NeonFormulaInfo> ISpotlightCommon.ListNeonFormulas(object oSelection, UiDataPoint.Type eDataPointType, out bool bNormalizationRequired)
		{
			// In PowerPoint the caller is always told to normalize the listed formulas.
			bNormalizationRequired = true;
			var arNeonFormulas = new List<NeonFormulaInfo>();
			// With no selection, or one that holds no shapes, every shape on the current slide is
			// scanned; a shape selection narrows the scan to just the selected shapes.
			var shapeRange = ((dynamic)ThisAddIn.m_oApplication.ActiveWindow.View.Slide).Shapes;
			// Range() with no argument returns a ShapeRange that holds every shape on the slide.
			PowerPoint.ShapeRange shapes = shapeRange.Range;

            //support selected multiple cells
            //if selection is valid and is a range of shapes selected
            if (((dynamic)oSelection != null) && oSelection is Selection && (oSelection as Selection).Type != PpSelectionType.ppSelectionNone && (oSelection as Selection).Type != PpSelectionType.ppSelectionSlides)
            {
				// HasChildShapeRange is set when shapes inside a group are selected. In that case
				// only those child shapes are scanned, not the whole group.
				if (((dynamic)oSelection).HasChildShapeRange)
					shapes = ((dynamic)oSelection).ChildShapeRange;
				else
					shapes = ((dynamic)oSelection).ShapeRange;
            }

			foreach (PowerPoint.Shape shape in shapes)
            {
				// A group is expanded into its items and each item is checked on its own. The
				// group shape itself is never checked.
				if (shape.Type == MsoShapeType.msoGroup)
				{
					foreach(PowerPoint.Shape groupShape in shape.GroupItems)
					{
						CheckCell(groupShape, ref arNeonFormulas, eDataPointType);
					}
				}
				else
				{
					CheckCell(shape, ref arNeonFormulas, eDataPointType);
				}
			}

            return arNeonFormulas;
		}

		/// <summary>
		/// Adds the shape to the list only if it holds a formula and its type matches the request,
		/// or ALL was asked for. For example, a request for POV skips a shape whose formula is of
		/// type DATA.
		/// </summary>
		private void CheckCell(PowerPoint.Shape oCell, ref List<NeonFormulaInfo> arNeonFormulas, UiDataPoint.Type eDataPointType)
        {
            UiDataPoint oDataPoint = null;
			if (((ISpotlightCommon)this).IsFormulaCell((object)oCell, out oDataPoint))
			{
				if ((int)eDataPointType != (int)UiDataPoint.Type.ALL &&
					eDataPointType != oDataPoint.GetFormulaType())
					return;
				arNeonFormulas.Add(new NeonFormulaInfo(oDataPoint, (object)oCell, true));
			}
        }

        bool ISpotlightCommon.IsFormulaCell(object oCell, out UiDataPoint oDataPoint)
		{
			// The data point is parsed from the shape's AlternativeText. Any shape whose text
			// yields a null data point is not a formula cell.
			oDataPoint = UiDataPoint.FromNeonFormula(GetRangeNeonFormulaDefinition((dynamic)oCell));
			if (oDataPoint.IsNull()) 
				return false;

			return true;
		}

		public static string GetRangeNeonFormulaDefinition(PowerPoint.Shape oRange)
		{
			// A null shape gives an empty definition instead of an exception.
			if (oRange.IsNull())
				return "";
			return oRange.AlternativeText;
		}

		/// <summary>
		/// Writes the shown text, then renames the shape with a type prefix. For example, DATA with
		/// "1,200" becomes "Data: 1,200". Other types leave the shape name as it was.
		/// </summary>
		void ISpotlightCommon.SetFormulaValue(object oCell, string sValue, UiDataPoint.Type eType)
		{
			((dynamic)oCell).TextFrame.TextRange.Text = sValue;
			
			string sName = "";
			switch (eType)
			{
				case UiDataPoint.Type.DATA: sName = $"Data: {sValue}"; break;
				case UiDataPoint.Type.MEMBER: sName = $"Member: {sValue}"; break;
				case UiDataPoint.Type.POV: sName = $"POV: {sValue}"; break;
			}
			if(!string.IsNullOrWhiteSpace(sName))
				((dynamic)oCell).Name = sName;
		}
		/// <summary>
		/// sSaveData is not used. The formula goes into AlternativeText, which is where
		/// GetRangeNeonFormulaDefinition reads it back.
		/// </summary>
		void ISpotlightCommon.SetNeonFormula(object oRange, UiDataPoint oNeonFormula, string sSaveData)
		{
			var sFormula = oNeonFormula.ToNeonFormula(true);
			((dynamic)oRange).AlternativeText = sFormula;
		}
		object ISpotlightCommon.CreateNewFormula(object oShape, bool bBold, UiDataPoint.Type eShapeType)
		{
			return CreateNewShape((dynamic)oShape, bBold, eShapeType);
		}
		/// <summary>
		/// Always returns a new text box on the current slide, placed by default at 100,100 with
		/// size 50x20 points, no word wrap, and autosize set to fit the text. The incoming shape is
		/// only deleted when ClearUnusedShape finds no AlternativeText on it. The text gets a
		/// colour by type, a 10 pt font and optional bold.
		/// </summary>
		public static PowerPoint.Shape CreateNewShape(PowerPoint.Shape oShape, bool bBold, UiDataPoint.Type eShapeType, MsoAutoSize eAutoSize = MsoAutoSize.msoAutoSizeShapeToFitText, int iLeft = 100, int iTop = 100, int iWidth = 50, int iHeight = 20)
		{
			ClearUnusedShape(oShape);

			oShape = ((dynamic)ThisAddIn.m_oApplication.ActiveWindow.View.Slide).Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, iLeft, iTop, iWidth, iHeight);
			oShape.TextFrame2.WordWrap = MsoTriState.msoFalse;
			oShape.TextFrame2.AutoSize = eAutoSize;
			Color clrText = Color.Black;
			switch (eShapeType)
			{
				case UiDataPoint.Type.MEMBER: clrText = Color.DarkGray; break;
				case UiDataPoint.Type.POV: clrText = Color.FromArgb(0, 74, 117, 160); break;
				default: clrText = Color.Black; break;
			}
			oShape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = ColorTranslator.ToOle(clrText);
			oShape.TextFrame2.TextRange.Font.Size = 10;
			oShape.TextFrame2.TextRange.Font.Bold = (bBold ? MsoTriState.msoTrue : MsoTriState.msoFalse);
			return oShape;
		}
		public static void ClearUnusedShape(PowerPoint.Shape oShape)
		{
			// Only shapes with empty AlternativeText are deleted, so a shape that already holds a
			// formula definition is left on the slide.
			if (oShape != null && string.IsNullOrEmpty(oShape.AlternativeText))
			{
				oShape.Delete();
				oShape = null;
			}
		}

		//-----------------------------Misc
		object ISpotlightCommon.CellParent(
			object oCell)
		{
			if (((dynamic)oCell) == null)
				return null;

			// Returns the first slide of the selection's slide range. SlideRange indexes start at
			// 1.
			return (oCell as Selection).SlideRange[1];
		}

		string ISpotlightCommon.GetFormulaNumberFormat(object oCell)
		{
			// The displayed value is the shape's own text (GetFormulaValue). The number format and
			// unformatted value live in Storage next to the shape.
			return Storage.Read(oCell as PowerPoint.Shape, Storage.Keys.NumberFormat);
		}
		void ISpotlightCommon.SetFormulaNumberFormat(object oCell, string sNumberFormat)
		{
			Storage.Write(oCell as PowerPoint.Shape, Storage.Keys.NumberFormat, sNumberFormat);
		}
		string ISpotlightCommon.GetFormulaValue(object oCell)
		{
			return (oCell as PowerPoint.Shape).TextFrame.TextRange.Text;
		}
		string ISpotlightCommon.GetFormulaUnformattedValue(object oCell)
		{
			return Storage.Read(oCell as PowerPoint.Shape, Storage.Keys.UnformattedValue);
		}
		void ISpotlightCommon.SetFormulaUnformattedValue(object oCell, string sValue)
		{
			Storage.Write(oCell as PowerPoint.Shape, Storage.Keys.UnformattedValue, sValue);
		}

		bool ISpotlightCommon.MetadataManager_IsUpdateDisabled()
		{
			// Metadata updates are disabled unless access is FORMULA_BASED_REPORTING.
			if (NeonGlobals.IsExcelFormulaBasedReportingEnabled() != NeonGlobals.EBRAccess.FORMULA_BASED_REPORTING)
				return true;
			return false;
		}
		bool ISpotlightCommon.MetadataManager_IsFormattedReportRun()
		{
			// we don't have a default report to run in PPT
			return false;
		}

		bool ISpotlightCommon.IsSubstVarsRun(ref List<SubVarRun.SubVarRunInfo> oSubVars, ref string sDisplayOption)
		{
			// Both outputs are reset first, so when there is no metadata the caller gets false, a
			// null list and an empty display option.
			oSubVars = null;
			sDisplayOption = "";

			var oMetaData = Helpers.Storage.Read((Slide)null);
			return oMetaData.NotNull() && oMetaData.HasSubVars(ref oSubVars);
		}
		void ISpotlightCommon.SetSubstVarRun(List<SubVarRun.SubVarRunInfo> oSubVars)
		{
			// Reads the metadata, replaces its substitution variables and writes it back. It stops
			// silently when no metadata is found.
			NeonFormulasData oMetadata = Helpers.Storage.Read((Slide)null);
			if (oMetadata.IsNull())
				return;
			oMetadata.SetSubVars(oSubVars);
			Helpers.Storage.Write(oMetadata, (Slide)null);

			// re-refresh the document to update the sub vars
			Dispatcher.CurrentDispatcher.InvokeAsync(() =>
			{
				using (new SubVarRunFlag())
					Ribbon.OnButtonActionEx("PressRefresh");
			});
		}

		/// <summary>
		/// Returns a List&lt;PowerPoint.Shape&gt;. SelectRange casts its argument back to exactly
		/// this type.
		/// </summary>
		object ISpotlightCommon.GetRange(List<NeonFormulaManager.MetadataLocation> arCells)
		{
			var arShapes = new List<PowerPoint.Shape>();
			foreach (NeonFormulaManager.MetadataLocation oCell in arCells)
				arShapes.Add(oCell.GetRange());
			return arShapes;
		}
		void ISpotlightCommon.SelectRange(object oRange)
		{
			bool bAddSelection = true;
			// The first Select call passes msoTrue, which replaces the current selection. Every
			// later call passes msoFalse and adds to it.
			foreach (PowerPoint.Shape oShape in ((List<PowerPoint.Shape>)oRange))
			{
				oShape.Select((bAddSelection ? MsoTriState.msoTrue : MsoTriState.msoFalse));
				bAddSelection = false;
			}
		}

		void ISpotlightCommon.PasteFormulas(FormulasInfo oFormulasInfo)
		{
			Ribbon.PasteFormulas(oFormulasInfo);
		}

		System.Drawing.Rectangle ISpotlightCommon.GetFormulaRect(object oCell, out bool bTableBased)
		{
			// PowerPoint shapes are never table based. Positions in points are cut to int, so a
			// Left of 100.7 gives an X of 100.
			bTableBased = false;

			var oShape = oCell as PowerPoint.Shape;
			return new Rectangle { X = (int)oShape.Left, Y = (int)oShape.Top, Width = (int)oShape.Width, Height = (int)oShape.Height };
		}

		void ISpotlightCommon.ExecuteOfficeAutomation(Action funcScope)
		{
			// Screen updating stays off while funcScope runs. The using block disposes the scope
			// even if funcScope throws.
			using (new DisableScreenUpdates())
				funcScope();
		}

		void ISpotlightCommon.InsertEmbeddedDoc(string fileName)
		{
			using (new ProgressScope(true, "Inserting Embedded Document..."))
			{
				var oPresentation = (dynamic)ThisAddIn.m_oApplication.ActiveWindow.View.Slide;
				// Embeds the file at 100,100 with zero size, not as an icon and not linked. The
				// AlternativeText tag marks the shape as an embedded document.
				PowerPoint.Shape pShape = oPresentation.Shapes.AddOLEObject(100, 100, 0, 0, "", fileName, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
				pShape.AlternativeText = EmbeddedDocHelper.EmbeddedDocShapeId;
			}
		}

		bool ISpotlightCommon.IsEmbeddedDocument()
		{
			return false;
		}
		void ISpotlightCommon.AfterRefresh(object oPage, NeonFormulasData mapResponse)
		{
			// Stores the refresh response on the given page through the dynamic Storage.Write
			// overload.
			Storage.Write(mapResponse, (dynamic)oPage);
		}
		void ISpotlightCommon.OnRepoItemRenamed(UiObject uiObject, string sRenamedItemArtifactId)
		{
			// no implementation for powerpoint as of now
		}
		#endregion

		#region Menu Callbacks

		void ISpotlightCommon.ReactivateCurrentContext()
		{
		}

		/// <summary>
		/// Only RepositoryDropdown is handled. Any other ID is ignored.
		/// </summary>
		void ISpotlightCommon.ShowRibbonDropdown(string sDropdownID, System.Drawing.Rectangle rcDropdown)
		{
			// just call the same function and let it handle the dispatching
			if (sDropdownID == "RepositoryDropdown")
				ReportSharing.ShowDocumentDownloadDropdown(sDropdownID, rcDropdown);
		}
		#endregion

		#region DialogAPI
		/// <summary>
		/// Page values live in the slide's Tags and document values in the presentation's Tags. The
		/// "as" cast yields null when the object is of another type.
		/// </summary>
		bool ISpotlightCommon.PageValueDelete(object oSheet, string sName)
		{
			return Helpers.Storage.DeleteEx((oSheet as Slide).Tags, sName);
		}
		bool ISpotlightCommon.DocumentValueDelete(object oDoc, string sName)
		{
			return Helpers.Storage.DeleteEx((oDoc as Presentation).Tags, sName);
		}

		string ISpotlightCommon.PageValueRead(object oSheet, string sName)
		{
			return Helpers.Storage.ReadEx((oSheet as Slide).Tags, sName);
		}
		string ISpotlightCommon.DocumentValueRead(object oDoc, string sName)
		{
			return Helpers.Storage.ReadEx((oDoc as Presentation).Tags, sName);
		}

		void ISpotlightCommon.PageValueWrite(object oDoc, string sName, string sValue)
		{
			Helpers.Storage.WriteEx((oDoc as Slide).Tags, sName, sValue);
		}
		void ISpotlightCommon.DocumentValueWrite(object oDoc, string sName, string sValue)
		{
			Helpers.Storage.WriteEx((oDoc as Presentation).Tags, sName, sValue);
		}
		#endregion

		#region Document API
		object ISpotlightCommon.OpenDocument(string sFileName)
		{
			Presentation oDoc = null;
			// Arguments are ReadOnly false, Untitled false and WithWindow true, so the file opens
			// editable in a visible window.
			oDoc = Globals.ThisAddIn.Application.Presentations.Open(sFileName,
				MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
			return oDoc;
		}
		string ISpotlightCommon.GetActiveDocumentName()
		{
			try
			{
				var pp = ThisAddIn.m_oApplication.ActivePresentation;
				var name = pp.Name;
				// For a saved file FullName carries the path, so for example "C:\Decks\Q1.pptx"
				// gives "Q1". For an unsaved file Name equals FullName and is returned as it is.
				// Any error is logged and gives "".
				if (name != pp.FullName)
					name = System.IO.Path.GetFileNameWithoutExtension(pp.FullName);
				return name;
			}
			catch (Exception err) { Logger.Log(err); }
			return "";
		}
		void ISpotlightCommon.BlankOutData(object oDoc)
		{
			// no implementation for pptx as of now
		}
		string ISpotlightCommon.GetDocumentExtension(object oDoc)
		{
			// Always "pptx", whatever oDoc is.
			return "pptx";
		}
		void ISpotlightCommon.CloseDocument(object oDoc, bool bSaveChanges)
		{
			// Saves only when asked, then closes in every case.
			if (bSaveChanges)
				(oDoc as Presentation).Save();
			(oDoc as Presentation).Close();
		}
		void ISpotlightCommon.ActivateDocument(object oDoc)
		{
			(oDoc as Presentation).Windows[1].Activate();
		}
		void ISpotlightCommon.SaveDocument(object oDoc)
		{
			(oDoc as Presentation).Save();
		}
		void ISpotlightCommon.SaveCopyAs(object oDoc, string sFileName)
		{
			(oDoc as Presentation).SaveCopyAs(sFileName, PpSaveAsFileType.ppSaveAsDefault);
		}
		#endregion

		void ISpotlightCommon.ActivateSpotlightRibbonTab()
		{
			Ribbon.ActivateSpotlightRibbonTab();
		}
		void ISpotlightCommon.SetFormulaValueColor(object oCell, Color clrValue)
		{
			// Color.Empty is mapped to black before it is converted to an OLE colour.
			if (clrValue == Color.Empty)
				clrValue = Color.Black;
			(oCell as PowerPoint.Shape).TextFrame2.TextRange.Font.Fill.ForeColor.RGB = ColorTranslator.ToOle(clrValue);
		}

		void ISpotlightCommon.BeforeExecute(object body, string url, string method)
		{
			// no implementation for pptx as of now
		}

		public void UpdateDataBlock(SpotlightCommon.UiApi.UiDataPoint oNewDataPoint)
		{
		}
	}
}
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
