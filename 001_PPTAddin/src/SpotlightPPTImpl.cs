/*
 * Takes a JSON description of spreadsheet formulas over COM and pastes them onto a new slide in
 * PowerPoint. The interface method runs its work on the main UI thread and forces a server
 * reconnect before calling InsertCells. Exceptions are shown to the user instead of going back to
 * the COM caller. InsertCells picks or creates a presentation, appends an emptied slide and pastes
 * the formulas as coming from Excel.
 */
using System;
using System.Runtime.InteropServices;
using SpotlightCommon;
using Newtonsoft.Json;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PPTAddIn
{
    [ComVisible(true)]
    [Guid("A04F00B9-7289-415D-BDAD-B6C54B015242")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SpotlightPPTImpl : ISpotlightPPT
    {
        #region ISpotlightPPT Members
        void ISpotlightPPT.ImportCells(string sCellsInfo)
        {
            MainUIThread.Invoke((Action)(() =>
            {
                try
                {
                    if (!ServerConnectivity.ForceReconnect())
                    {
                        UserNotification.ShowMessage(
                            "Importing Adhoc Grid failed - not connected", null, true);
                    }
                    else
                    {
                        InsertCells(sCellsInfo);
                    }
                }
                catch (Exception e)
                {
                    UserNotification.ShowMessage(e, null, false);
                }
            }), true);
        }
        #endregion ISpotlightPPT Members

        #region private members
        private static void InsertCells(string sCellsInfo)
        {
            ImportCellsInfo oCellsInfo = JsonConvert.DeserializeObject<ImportCellsInfo>(sCellsInfo);
            // The JSON text null deserializes to a null object, which is reported here; malformed
            // JSON throws and reaches the caller's catch.
            if(oCellsInfo.IsNull())
            {
                UserNotification.ShowMessage(
                    "Importing Adhoc Grid failed - sCellsInfo is not parsable", null, true);
                return;
            }
            Microsoft.Office.Interop.PowerPoint.Presentation oPresentation = null;
            // A new presentation is made when reuse is not requested or none is open, since
            // ActivePresentation needs an open one.
            if (!oCellsInfo.m_bUseActiveDocument ||
                PPTAddIn.ThisAddIn.m_oApplication.Presentations.Count == 0)
            {
                oPresentation =PPTAddIn.ThisAddIn.m_oApplication.Presentations.Add(
                   Microsoft.Office.Core.MsoTriState.msoTrue);
            }
            else
            {
                oPresentation = PPTAddIn.ThisAddIn.m_oApplication.ActivePresentation;
            }
            // Count + 1 appends after the last slide; PowerPoint collections are 1-based, so this
            // is the first design's first custom layout.
            Microsoft.Office.Interop.PowerPoint.Slide oSlide = oPresentation.Slides.AddSlide(
                oPresentation.Slides.Count + 1, oPresentation.Designs[1].SlideMaster.CustomLayouts[1]);
            oSlide.Name = oCellsInfo.m_sName;
            // Always deleting index 1 clears the layout's placeholders as the rest shift down;
            // three shapes take three passes.
            while (oSlide.Shapes.Count > 0)
            {
                oSlide.Shapes[1].Delete();
            }
            oPresentation.Windows[1].Activate();
            using (new ProgressScope(false, "Importing Adhoc Grid", false))
            {
                // The nested scopes dispose in reverse order, so the screen-update scope closes
                // before the progress scope.
                using (new PPTAddIn.DisableScreenUpdates(false))
                {
                    Helpers.CopyPaste.PasteFormulas(
                   new SpotlightCommon.Helpers.CopyPaste.FormulasInfo
                   {
                       m_eSourceOfficeApp = OfficeApp.Excel,
                       m_listFormulas = oCellsInfo.m_listFormulas
                   });
                }
            }
        }
        #endregion
    }
}
