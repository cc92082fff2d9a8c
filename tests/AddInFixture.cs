using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using SpotlightCommon;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

// The add-ins keep their application and implementation in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts an add-in on a stand-in application as the example host does, signed in.
    /// </summary>
    public static class Host
    {
        public static RibbonUI RibbonUI;

        public static PowerPoint.Application StartPowerPoint(out PPTAddIn.ThisAddIn oAddIn)
        {
            var oApplication = new PowerPoint.Application();
            oAddIn = new PPTAddIn.ThisAddIn();
            Start(oAddIn, oApplication);
            return oApplication;
        }

        public static Word.Application StartWord()
        {
            var oApplication = new Word.Application();
            oApplication.Documents.Add();
            Start(new WordAddIn.ThisAddIn(), oApplication);
            return oApplication;
        }

        private static void Start(Microsoft.Office.Tools.AddInBase oAddIn, object oApplication)
        {
            foreach (Form oForm in Application.OpenForms.Cast<Form>().ToList())
                oForm.Close();
            NeonGlobals.authToken = "test-token";
            oAddIn.Start(oApplication);
            RibbonUI = new RibbonUI();
            ((RibbonBase)oAddIn.GetRibbonExtensibility()).Ribbon_Load(RibbonUI);
        }

        public static void PressRefresh()
        {
            new RibbonBase().OnButtonAction(new RibbonControl("PressRefresh"));
        }

        public static T OpenForm<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }
    }
}
