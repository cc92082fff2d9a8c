/*
 * Finds the formulas in a document and writes their values from the server back into their cells.
 * UpdateCell stores the formula in the cell, computes the value with the cell's number format and
 * the current substitution variables, and writes both the shown and the unformatted value. Refresh
 * runs this over every formula on the page and passes the results to AfterRefresh. The
 * formula-manager dropdown lists the formulas in the selection and selects the chosen cell. Access
 * to the document goes through SpotlightCommonCF.Get.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using SpotlightCommon.Server;
using SpotlightCommon.UI.Substitution_Variables.Run;
using SpotlightCommon.UiApi;

namespace SpotlightCommon
{
    /// <summary>
    /// A formula found in the document, with the cell (shape or field) that holds it.
    /// </summary>
    public class NeonFormulaInfo
    {
        public NeonFormulaInfo(UiDataPoint oNeonFormula, object oRange, bool bReadValue)
        {
            NeonFormula = oNeonFormula;
            Range = oRange;
            // Without bReadValue, Value stays null.
            if (bReadValue)
                Value = SpotlightCommonCF.Get.GetFormulaValue(oRange);
        }

        public UiDataPoint NeonFormula { get; }
        /// <summary>
        /// Typed dynamic so each host's COM object passes through; callers cast it back to object
        /// so the calls that take it stay statically bound.
        /// </summary>
        public dynamic Range { get; }
        public string Value { get; }
    }

    public static class NeonFormulaManager
    {
        public class MetadataLocation
        {
            private readonly object m_oCell;

            public MetadataLocation(object oCell)
            {
                m_oCell = oCell;
            }

            public dynamic GetRange()
            {
                return m_oCell;
            }
        }

        /// <summary>
        /// Writes the formula into the cell and shows its value. Returns the value shown.
        /// </summary>
        public static string UpdateCell(object oCell, UiDataPoint oDataPoint, string sSaveData)
        {
            List<SubVarRun.SubVarRunInfo> listSubVars = null;
            string sDisplayOption = "";
            // Fills listSubVars when substitution variables are running; only the variable list is
            // passed on.
            SpotlightCommonCF.Get.IsSubstVarsRun(ref listSubVars, ref sDisplayOption);
            return UpdateCell(oCell, oDataPoint, sSaveData, listSubVars);
        }

        private static string UpdateCell(object oCell, UiDataPoint oDataPoint, string sSaveData, List<SubVarRun.SubVarRunInfo> listSubVars)
        {
            ISpotlightCommon oCommon = SpotlightCommonCF.Get;
            // The formula is written before the number format is read, so the value uses whatever
            // format the cell has at that point.
            oCommon.SetNeonFormula(oCell, oDataPoint, sSaveData);
            string sUnformattedValue;
            string sValue = GetValue(oDataPoint, oCommon.GetFormulaNumberFormat(oCell), listSubVars, out sUnformattedValue);
            oCommon.SetFormulaValue(oCell, sValue, oDataPoint.GetFormulaType());
            oCommon.SetFormulaUnformattedValue(oCell, sUnformattedValue);
            return sValue;
        }

        /// <summary>
        /// Data comes from the server at the formula's members, a member named like a substitution
        /// variable standing for the variable's value; member formulas show their member, and
        /// multiple-member formulas their selection.
        /// </summary>
        private static string GetValue(UiDataPoint oDataPoint, string sNumberFormat, List<SubVarRun.SubVarRunInfo> listSubVars, out string sUnformattedValue)
        {
            // The first value of the members, or empty when there are none.
            string sFirstMember = oDataPoint.members.Values.FirstOrDefault() ?? "";
            switch (oDataPoint.GetFormulaType())
            {
                case UiDataPoint.Type.DATA:
                    // A member whose name matches a substitution variable is replaced by that
                    // variable's value. For example, a member "CurrentMonth" with a variable of
                    // that name valued "M3" asks the server for "M3"; other members, and a null
                    // list, leave the names as they are.
                    var mapMembers = oDataPoint.members.ToDictionary(oPair => oPair.Key,
                        oPair => listSubVars?.FirstOrDefault(oSubVar => oSubVar.name == oPair.Value)?.value ?? oPair.Value);
                    double? dValue = ReportingServer.GetValue(oDataPoint.model, mapMembers);
                    // When the server returns no value, the cell shows "#N/A" and the unformatted
                    // value is empty.
                    if (!dValue.HasValue)
                    {
                        sUnformattedValue = "";
                        return "#N/A";
                    }
                    sUnformattedValue = dValue.Value.ToString(CultureInfo.InvariantCulture);
                    // Both strings use the invariant culture. For example, 1234.5 with no format
                    // gives "1234.5" for both; with "N1" the shown value is "1,234.5".
                    return string.IsNullOrEmpty(sNumberFormat) ? sUnformattedValue : dValue.Value.ToString(sNumberFormat, CultureInfo.InvariantCulture);
                case UiDataPoint.Type.DYNAMIC_STORE_MULTIPLE_MEMBER:
                    // For example, a selection of "East" and "West" shows "East, West"; an empty
                    // or null selection keeps the first member.
                    if (oDataPoint.selection.NotNull() && oDataPoint.selection.Count > 0)
                        sFirstMember = string.Join(", ", oDataPoint.selection.Select(oMember => oMember.name));
                    break;
            }
            // Any other type shows its first member, with the same text used for both values.
            sUnformattedValue = sFirstMember;
            return sFirstMember;
        }

        /// <summary>
        /// The ribbon's Refresh: every formula of the page gets its value again, and the values are
        /// stored on the page with the substitution variables they ran with.
        /// </summary>
        public static void Refresh()
        {
            // Reconnects first; if that fails, the user is warned and no cell changes.
            if (!ServerConnectivity.ForceReconnect())
            {
                UserNotification.ShowMessage("Refresh failed - not connected", null, true);
                return;
            }
            try
            {
                ISpotlightCommon oCommon = SpotlightCommonCF.Get;
                List<SubVarRun.SubVarRunInfo> listSubVars = null;
                string sDisplayOption = "";
                // Read once, so every cell in this pass uses the same variables.
                oCommon.IsSubstVarsRun(ref listSubVars, ref sDisplayOption);

                var oData = new NeonFormulasData();
                oData.SetSubVars(listSubVars);
                using (new ProgressScope(true, "Refreshing"))
                {
                    oCommon.ExecuteOfficeAutomation(() =>
                    {
                        bool bNormalizationRequired;
                        foreach (NeonFormulaInfo oInfo in oCommon.ListNeonFormulas(null, UiDataPoint.Type.ALL, out bNormalizationRequired))
                            oData.m_mapValues[oInfo.NeonFormula.ToNeonFormula(true)] = UpdateCell((object)oInfo.Range, oInfo.NeonFormula, "", listSubVars);
                    });
                }
                // Runs after the progress scope has ended, with the page that holds the current
                // selection.
                oCommon.AfterRefresh(oCommon.CellParent(oCommon.Selection), oData);
            }
            catch (Exception oException)
            {
                // Nothing propagates back to the ribbon; the user is told instead.
                UserNotification.ShowMessage(oException, null, false);
            }
        }

        /// <summary>
        /// Lists the formulas of the current selection; choosing one selects its cell.
        /// </summary>
        public static void ShowFormulaManagerDropdown(Rectangle rcDropdown)
        {
            ISpotlightCommon oCommon = SpotlightCommonCF.Get;
            bool bNormalizationRequired;
            // Unlike Refresh, only the formulas within the selection are listed.
            List<NeonFormulaInfo> listFormulas = oCommon.ListNeonFormulas(oCommon.Selection, UiDataPoint.Type.ALL, out bNormalizationRequired);
            new DropdownList(rcDropdown, listFormulas.Select(oInfo => oInfo.NeonFormula.ToNeonFormula(true)), false, listChosen =>
            {
                // Indices from the dropdown map back to listFormulas because both keep the same
                // order.
                var listCells = listChosen.Select(iIndex => new MetadataLocation((object)listFormulas[iIndex].Range)).ToList();
                oCommon.SelectRange(oCommon.GetRange(listCells));
            }).Show();
        }
    }
}
