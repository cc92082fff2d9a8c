using Newtonsoft.Json;
using SpotlightCommon.UiApi;

namespace WordAddIn
{
    /// <summary>
    /// The code of a formula field: the formula text with its number format and unformatted value.
    /// </summary>
    public class WordNeonFormula
    {
        public string formula;
        public string numberFormat;
        public string unformattedValue;

        [JsonIgnore]
        public UiDataPoint NeonFormula
        {
            get { return UiDataPoint.FromNeonFormula(formula); }
            set { formula = value.ToNeonFormula(false); }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Null for text that is not a field code written by ToString.
        /// </summary>
        public static WordNeonFormula FromString(string sText)
        {
            try
            {
                return JsonConvert.DeserializeObject<WordNeonFormula>(sText);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
