/*
 * Checks that UiDataPoint.FromNeonFormula returns null for a truncated NEON formula and a plain
 * SUM formula.
 */
using SpotlightCommon.UiApi;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData("=NEON({\"model\":)")]
        [InlineData(" = SUM(A1)")]
        public void FromNeonFormulaGivesNullForTextThatIsNoFormula(string sFormula)
        {
            Assert.Null(UiDataPoint.FromNeonFormula(sFormula));
        }
    }
}
