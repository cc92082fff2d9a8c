using System.Linq;
using SpotlightCommon;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Tests
{
    public class PowerPointTests
    {
        private readonly PowerPoint.Application m_oApplication;
        private readonly PPTAddIn.ThisAddIn m_oAddIn;

        public PowerPointTests()
        {
            m_oApplication = Host.StartPowerPoint(out m_oAddIn);
        }

        private static string Formula(string sType, string sMembers)
        {
            return "=NEON({\\\"model\\\":\\\"Sales\\\",\\\"type\\\":\\\"" + sType + "\\\",\\\"members\\\":{" + sMembers + "}})";
        }

        private void Import(string sFormulas, bool bUseActive = false)
        {
            ((ISpotlightPPT)m_oAddIn.GetAutomationObject()).ImportCells(
                "{\"m_bUseActiveDocument\":" + (bUseActive ? "true" : "false") + ",\"m_sName\":\"Grid\",\"m_listFormulas\":[" + sFormulas + "]}");
        }

        [Fact]
        public void ImportCellsPlacesOneTextBoxAFormulaOnANewLastSlide()
        {
            Import("{\"m_sFormula\":\"" + Formula("DATA", "\\\"Account\\\":\\\"Revenue\\\",\\\"Period\\\":\\\"Jan\\\",\\\"Region\\\":\\\"East\\\"") +
                "\",\"m_sValue\":\"120\",\"m_sNumberFormat\":\"0.0\",\"m_iRow\":2,\"m_iColumn\":1}");

            PowerPoint.Slide oSlide = m_oApplication.ActivePresentation.Slides[1];
            Assert.Equal("Grid", oSlide.Name);
            PowerPoint.Shape oShape = oSlide.Shapes.Cast<PowerPoint.Shape>().Single();
            Assert.Equal("Data: 120", oShape.Name);
            Assert.Equal("120", oShape.TextFrame.TextRange.Text);
            Assert.Equal((50f, 40f), (oShape.Left, oShape.Top));
            Assert.StartsWith("=NEON(", oShape.AlternativeText);
            Assert.Equal("0.0", oShape.Tags["NumberFormat"]);
            Assert.Equal("120", oShape.Tags["UnformattedValue"]);
        }
    }
}
