/*
 * Supplies the shared setup for the add-in tests through a static Host class. A start method
 * creates a PowerPoint or Word application object, closes any forms still open from an earlier
 * test and sets an auth token. It then starts the add-in on that application and loads the
 * add-in's ribbon into a RibbonUI kept in a static field. Each test class calls a start method in
 * its constructor, so the other helpers act on the add-in of the running test. PressRefresh fires
 * the refresh button, OpenForm and Choose work the newest dropdown, Found lists formula cells, and
 * DataPoint, Revenue, East and Month build call inputs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using SpotlightCommon;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;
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
        /// <summary>
        /// Replaced on every Start, so it only ever holds the ribbon of the most recently started
        /// add-in; tests read InvalidatedControls and ActiveTab from it.
        /// </summary>
        public static RibbonUI RibbonUI;

        /// <summary>
        /// The add-in is handed back through out because PowerPoint tests call its
        /// GetAutomationObject; no presentation is opened, so Presentations.Count starts at 0.
        /// </summary>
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
            // A blank document is added before the add-in starts, so ActiveDocument already exists
            // when the test constructor reads it.
            oApplication.Documents.Add();
            Start(new WordAddIn.ThisAddIn(), oApplication);
            return oApplication;
        }

        private static void Start(Microsoft.Office.Tools.AddInBase oAddIn, object oApplication)
        {
            // ToList copies the forms first, since closing a form removes it from OpenForms while
            // it is being enumerated; a form left over would also be returned by OpenForm, which
            // takes the last one.
            foreach (Form oForm in Application.OpenForms.Cast<Form>().ToList())
                oForm.Close();
            // A non-empty token counts as signed in; the signed-out test overwrites it with ""
            // after Start.
            NeonGlobals.authToken = "test-token";
            oAddIn.Start(oApplication);
            RibbonUI = new RibbonUI();
            ((RibbonBase)oAddIn.GetRibbonExtensibility()).Ribbon_Load(RibbonUI);
        }

        public static void PressRefresh()
        {
            // A new RibbonBase is used rather than the add-in's own, and the control id
            // "PressRefresh" picks the refresh action.
            new RibbonBase().OnButtonAction(new RibbonControl("PressRefresh"));
        }

        public static T OpenForm<T>() where T : Form
        {
            // Last takes the newest form of type T and throws if none is open.
            return Application.OpenForms.OfType<T>().Last();
        }

        // Picks items of the open dropdown and presses its OK button, as a user would.
        public static void Choose(params string[] arItems)
        {
            DropdownList oDropdown = OpenForm<DropdownList>();
            ListBox oList = oDropdown.Controls.OfType<ListBox>().Single();
            // Clearing first makes the named items replace any preselection instead of adding to
            // it; a name not in the list gives IndexOf -1, which SetSelected rejects with an
            // exception.
            oList.ClearSelected();
            foreach (string sItem in arItems)
                oList.SetSelected(oList.Items.IndexOf(sItem), true);
            // Single requires exactly one Button on the dropdown, as it does one ListBox above.
            oDropdown.Controls.OfType<Button>().Single().PerformClick();
        }

        // The cells of the formulas found in the selection (null: the whole page).
        public static object[] Found(object oSelection, UiDataPoint.Type eType = UiDataPoint.Type.ALL)
        {
            bool bNormalizationRequired;
            // Only each result's Range is kept, so tests can compare the found cells with the
            // shapes or fields they created; the normalization flag is discarded.
            return SpotlightCommonCF.Get.ListNeonFormulas(oSelection, eType, out bNormalizationRequired).Select(oInfo => (object)oInfo.Range).ToArray();
        }

        // "Dimension=Member" pairs of the server stand-in's Sales model.
        public static UiDataPoint DataPoint(UiDataPoint.Type eType, params string[] arMembers)
        {
            var oDataPoint = new UiDataPoint { model = "Sales", type = eType };
            foreach (string sMember in arMembers)
                oDataPoint.members[sMember.Split('=')[0]] = sMember.Split('=')[1];
            return oDataPoint;
        }

        /// <summary>
        /// Both are properties, so every read builds a fresh UiDataPoint and a test can change one
        /// without affecting later reads.
        /// </summary>
        public static UiDataPoint Revenue => DataPoint(UiDataPoint.Type.DATA, "Account=Revenue", "Period=Jan", "Region=East");
        public static UiDataPoint East => DataPoint(UiDataPoint.Type.MEMBER, "Region=East");

        public static List<SubVarRun.SubVarRunInfo> Month(string sMonth)
        {
            // The name keeps its '&' prefix, the same text used as a member such as
            // "Period=&Month".
            return new List<SubVarRun.SubVarRunInfo> { new SubVarRun.SubVarRunInfo { name = "&Month", value = sMonth } };
        }

        public static string TempFile(string sName)
        {
            // A random subfolder lets different tests ask for the same file name without
            // colliding.
            string sFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(sFolder);
            return System.IO.Path.Combine(sFolder, sName);
        }
    }
}
