// Stand-in for the reporting server, which cannot be reached here: it answers from the data file
// server-data.json beside it (models -> dimensions -> members, values keyed by members, repository
// documents). A connection needs a token; no entitlement is granted.
namespace SpotlightCommon.Server
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;

    public static class ReportingServer
    {
        private class Model
        {
            public Dictionary<string, List<string>> dimensions = new Dictionary<string, List<string>>();
            public Dictionary<string, double> values = new Dictionary<string, double>();
        }

        private class Data
        {
            public Dictionary<string, Model> models = new Dictionary<string, Model>();
            public Dictionary<string, string> documents = new Dictionary<string, string>();
        }

        private static readonly Data m_oData = Load();

        private static Data Load()
        {
            using (var oStream = typeof(ReportingServer).Assembly.GetManifestResourceStream("server-data.json"))
            using (var oReader = new StreamReader(oStream))
                return JsonConvert.DeserializeObject<Data>(oReader.ReadToEnd());
        }

        // A session is refused without a token.
        public static bool Connect(string sToken)
        {
            return !string.IsNullOrEmpty(sToken);
        }

        // Formula based reporting is an entitlement this server never grants.
        public static bool IsFormulaBasedReportingEnabled()
        {
            return false;
        }

        // The value at the members given for each of the model's dimensions; null when the model,
        // a dimension or the value is unknown.
        public static double? GetValue(string sModel, IDictionary<string, string> mapMembers)
        {
            Model oModel;
            if (sModel == null || !m_oData.models.TryGetValue(sModel, out oModel))
                return null;
            var listKey = new List<string>();
            foreach (string sDimension in oModel.dimensions.Keys)
            {
                string sMember;
                if (!mapMembers.TryGetValue(sDimension, out sMember))
                    return null;
                listKey.Add(sMember);
            }
            double dValue;
            return oModel.values.TryGetValue(string.Join("|", listKey), out dValue) ? dValue : (double?)null;
        }

        public static List<string> GetMembers(string sModel, string sDimension)
        {
            Model oModel;
            List<string> listMembers;
            if (sModel != null && m_oData.models.TryGetValue(sModel, out oModel) &&
                sDimension != null && oModel.dimensions.TryGetValue(sDimension, out listMembers))
                return listMembers.ToList();
            return new List<string>();
        }

        public static List<string> GetDocuments()
        {
            return m_oData.documents.Keys.ToList();
        }

        // Writes the document into the folder and returns its path.
        public static string DownloadDocument(string sName, string sFolder)
        {
            string sPath = Path.Combine(sFolder, sName);
            File.WriteAllText(sPath, m_oData.documents[sName]);
            return sPath;
        }
    }
}
