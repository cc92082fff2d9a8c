using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SpotlightCommon.UI.Substitution_Variables.Run;

namespace SpotlightCommon.UiApi
{
    /// <summary>
    /// One formula: the model, a member for each dimension and the formula's type. Its text form is
    /// NEON(json), with a leading '=' where asked.
    /// </summary>
    public class UiDataPoint
    {
        public enum Type
        {
            ALL,
            DATA,
            MEMBER,
            POV,
            DYNAMIC_STORE_MULTIPLE_MEMBER
        }

        private const string FORMULA_PREFIX = "NEON(";

        public string model;
        [JsonConverter(typeof(StringEnumConverter))]
        public Type type = Type.DATA;
        public Dictionary<string, string> members = new Dictionary<string, string>();
        public string targetDisplay;
        public List<MemberSelectorTreeDlg.SelectedMember> selection;

        public Type GetFormulaType()
        {
            return type;
        }

        public string ToNeonFormula(bool bEqualSign)
        {
            string sJson = JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return (bEqualSign ? "=" : "") + FORMULA_PREFIX + sJson + ")";
        }

        /// <summary>
        /// Null for blank or unparsable text.
        /// </summary>
        public static UiDataPoint FromNeonFormula(string sFormula)
        {
            if (string.IsNullOrWhiteSpace(sFormula))
                return null;
            sFormula = sFormula.Trim().TrimStart('=').Trim();
            if (!sFormula.StartsWith(FORMULA_PREFIX) || !sFormula.EndsWith(")"))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<UiDataPoint>(sFormula.Substring(FORMULA_PREFIX.Length, sFormula.Length - FORMULA_PREFIX.Length - 1));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The chosen member takes the first member's slot and replaces any earlier selection.
        /// </summary>
        public void SetSelection(string sMember)
        {
            members[members.First().Key] = sMember;
            selection = null;
        }
    }

    /// <summary>
    /// A refresh response kept on a page or document: each formula's value and the substitution
    /// variables it ran with. The map is stored through its list form.
    /// </summary>
    public class NeonFormulasData
    {
        [JsonIgnore]
        public Dictionary<string, string> m_mapValues = new Dictionary<string, string>();
        private List<KeyValuePair<string, string>> m_listValues;
        private List<SubVarRun.SubVarRunInfo> m_listSubVars;

        public void ToList()
        {
            m_listValues = m_mapValues.ToList();
        }

        public void FromList()
        {
            m_mapValues = (m_listValues ?? new List<KeyValuePair<string, string>>()).ToDictionary(oPair => oPair.Key, oPair => oPair.Value);
        }

        public bool HasSubVars(ref List<SubVarRun.SubVarRunInfo> oSubVars)
        {
            if (m_listSubVars.IsNull() || m_listSubVars.Count == 0)
                return false;
            oSubVars = m_listSubVars;
            return true;
        }

        public void SetSubVars(List<SubVarRun.SubVarRunInfo> oSubVars)
        {
            m_listSubVars = oSubVars;
        }
    }

    /// <summary>
    /// An item of the server's repository.
    /// </summary>
    public class UiObject
    {
    }
}

namespace SpotlightCommon.UI.Substitution_Variables.Run
{
    using System;

    public class SubVarRun
    {
        public class SubVarRunInfo
        {
            public string name;
            public string value;
        }
    }

    /// <summary>
    /// Marks a refresh as a substitution-variable run for as long as it lasts.
    /// </summary>
    public class SubVarRunFlag : IDisposable
    {
        public static bool IsSet { get; private set; }

        public SubVarRunFlag()
        {
            IsSet = true;
        }

        public void Dispose()
        {
            IsSet = false;
        }
    }
}
