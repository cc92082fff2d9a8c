// Plays the Office host: creates the stand-in application, starts an add-in and loads its ribbon as
// Office does, then acts as the callers (the spreadsheet add-in's import for PowerPoint, a paste for
// Word), presses Refresh and prints what the document holds.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Newtonsoft.Json;
using SpotlightCommon;
using SpotlightCommon.Helpers.CopyPaste;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Exit codes are 2 for bad arguments, 1 when the Word branch cannot parse the grid
            // file, and 0 otherwise; a missing grid file throws from ReadAllText.
            if (args.Length < 2 || (args[0] != "powerpoint" && args[0] != "word"))
            {
                Console.Error.WriteLine("usage: OfficeHost powerpoint|word <grid.json> [--signed-out]");
                return 2;
            }
            string sCellsInfo = File.ReadAllText(args[1]);
            // Stands in for sign-in.
            NeonGlobals.authToken = Array.IndexOf(args, "--signed-out") < 0 ? "example-token" : "";

            if (args[0] == "powerpoint")
            {
                var oApplication = new PowerPoint.Application();
                var oAddIn = new PPTAddIn.ThisAddIn();
                oAddIn.Start(oApplication);
                // The ribbon is loaded right after start, as Office would load it, so its onLoad
                // callback has run before the import and the Refresh press.
                IRibbonExtensibility oRibbon = LoadRibbon(oAddIn, out XmlDocument oRibbonXml);
                ((ISpotlightPPT)oAddIn.GetAutomationObject()).ImportCells(sCellsInfo);
                PressButton(oRibbon, oRibbonXml, "PressRefresh");
                // ActiveWindow throws when no window is open, so shapes are listed only when the
                // import left a presentation; the list shows the slide that window displays.
                if (oApplication.Presentations.Count > 0)
                    foreach (PowerPoint.Shape oShape in oApplication.ActiveWindow.View.Slide.Shapes)
                        Console.WriteLine($"{oShape.Name} | {oShape.TextFrame.TextRange.Text} | {oShape.AlternativeText}");
                oAddIn.Stop();
            }
            else
            {
                var oApplication = new Word.Application();
                // The document is added before the add-in starts, so ActiveDocument exists when
                // the fields are listed.
                oApplication.Documents.Add();
                var oAddIn = new WordAddIn.ThisAddIn();
                oAddIn.Start(oApplication);
                IRibbonExtensibility oRibbon = LoadRibbon(oAddIn, out XmlDocument oRibbonXml);
                ImportCellsInfo oCellsInfo;
                try
                {
                    // Only this branch parses the grid; the PowerPoint branch hands the raw text
                    // to ImportCells.
                    oCellsInfo = JsonConvert.DeserializeObject<ImportCellsInfo>(sCellsInfo);
                }
                catch (JsonException oException)
                {
                    Console.Error.WriteLine($"{args[1]} is not a grid: {oException.Message}");
                    return 1;
                }
                // Excel is marked as the source, as for a paste copied from the spreadsheet
                // add-in.
                SpotlightCommonCF.Get.PasteFormulas(new FormulasInfo { m_eSourceOfficeApp = OfficeApp.Excel, m_listFormulas = oCellsInfo.m_listFormulas });
                PressButton(oRibbon, oRibbonXml, "PressRefresh");
                int iField = 0;
                foreach (Word.Field oField in oApplication.ActiveDocument.Fields)
                    Console.WriteLine($"Field {++iField} | {oField.Result.Text} | {oField.Code.Text}");
            }
            // Any notification still open as a form is printed with its title and its first
            // control's text.
            foreach (Form oForm in Application.OpenForms)
                Console.WriteLine($"[notification] {oForm.Text}: {oForm.Controls[0].Text}");
            return 0;
        }

        // Office reads the ribbon's XML, then calls its onLoad callback by name.
        private static IRibbonExtensibility LoadRibbon(AddInBase oAddIn, out XmlDocument oRibbonXml)
        {
            IRibbonExtensibility oRibbon = oAddIn.GetRibbonExtensibility();
            oRibbonXml = new XmlDocument();
            // RibbonBase.GetCustomUI does not read the id passed here; the root element's onLoad
            // attribute names the public method that receives the RibbonUI.
            oRibbonXml.LoadXml(oRibbon.GetCustomUI("Microsoft.Ribbon"));
            Invoke(oRibbon, oRibbonXml.DocumentElement.GetAttribute("onLoad"), new RibbonUI());
            return oRibbon;
        }

        private static void PressButton(IRibbonExtensibility oRibbon, XmlDocument oRibbonXml, string sId)
        {
            // This finds the element with that id anywhere in the XML; an unknown id yields null,
            // and the next line then throws NullReferenceException.
            var oButton = (XmlElement)oRibbonXml.SelectSingleNode($"//*[@id='{sId}']");
            Invoke(oRibbon, oButton.GetAttribute("onAction"), new RibbonControl(sId));
        }

        private static void Invoke(object oRibbon, string sCallback, object oArgument)
        {
            // GetMethod looks up a public method by name alone. A missing name gives null, so
            // Invoke fails with NullReferenceException, and an exception thrown by the callback
            // arrives wrapped in TargetInvocationException.
            oRibbon.GetType().GetMethod(sCallback).Invoke(oRibbon, new[] { oArgument });
        }
    }
}
