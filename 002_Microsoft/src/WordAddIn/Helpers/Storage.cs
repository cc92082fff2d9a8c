/*
 * Saves and loads named string values inside a Word document. Each value is wrapped in a CDATA
 * element and added as a custom XML part, and a string custom document property with the same name
 * holds that part's id, so every lookup goes from name to property to part. Write removes any
 * earlier pair before adding a new one, and DeleteName removes both. The formula data object is
 * serialized to JSON, passed through the Zip string extension and stored under one fixed name, and
 * Read reverses those steps.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SpotlightCommon;
using UiApi = SpotlightCommon.UiApi;
using WordAddIn;
using Newtonsoft.Json;
using Microsoft.Office.Core;
using System.Xml;

namespace WordAddin.Helpers
{
    public class Storage
    {

        #region STORAGE

        /// <summary>
        /// Returns true whenever a property named sName exists, even if no part matches its id; the
        /// part is deleted before the property because its id is read from the property.
        /// </summary>
        public static bool DeleteName(Microsoft.Office.Interop.Word.Document oDocument, string sName)
        {
            var oSavedValue = GetPropertyByName(oDocument, sName);

            if (oSavedValue.NotNull())
            {
                // The property value is cast to string as the part id; a property of this name
                // created elsewhere with a non-string value would make the cast throw.
                var oCustomXmlPart = oDocument.CustomXMLParts.SelectByID((string)oSavedValue.Value);

                if (oCustomXmlPart.NotNull())
                {
                    oCustomXmlPart.Delete();
                }

                oSavedValue.Delete();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no such property or no matching part, and an empty string
        /// when the part's XML cannot be parsed.
        /// </summary>
        public static string Read(Microsoft.Office.Interop.Word.Document oDocument, string sName)
        {
            var oSavedValue = GetPropertyByName(oDocument, sName);

            if (oSavedValue.NotNull())
            {
                var oCustomXmlPart = oDocument.CustomXMLParts.SelectByID((string)oSavedValue.Value);

                if (oCustomXmlPart.NotNull())
                {
                    return FromXML(oCustomXmlPart.XML);
                }
            }

            return null;
        }


        public static void Write(Microsoft.Office.Interop.Word.Document oDocument, string sName, string sValue)
        {
            // The old pair is removed first because GetPropertyByName returns the first match, and
            // a leftover property would hide the new one.
            var oSavedValue = GetPropertyByName(oDocument, sName);

            if (oSavedValue.NotNull())
            {
                var oCustomXmlPart = oDocument.CustomXMLParts.SelectByID((string)oSavedValue.Value);

                if (oCustomXmlPart.NotNull())
                {
                    oCustomXmlPart.Delete();
                }

                oSavedValue.Delete();
            }

            // Type.Missing leaves SchemaCollection unset; the new part's Id then becomes the
            // property value so that Read can find the part.
            var xmlPart = oDocument.CustomXMLParts.Add(ToXML(sValue), System.Type.Missing);
            oDocument.CustomDocumentProperties.Add(Name: sName, LinkToContent: false, Type: MsoDocProperties.msoPropertyTypeString, Value: xmlPart.Id, LinkSource: null);
        }


        private static DocumentProperty GetPropertyByName(Microsoft.Office.Interop.Word.Document oDocument, string sName)
        {
            // Linear scan using exact, case-sensitive comparison; returns the first match or null.
            foreach (DocumentProperty oProperty in oDocument.CustomDocumentProperties)
            {
                if (oProperty.Name == sName)
                    return oProperty;
            }
            return null;
        }

        private static string ToXML( string sValue)
        {
            XmlDocument doc = new XmlDocument();
            // For the value "a<b" the result is <neon_storage><![CDATA[a<b]]></neon_storage>, so
            // markup inside the value is kept as text.
            XmlNode docNode = doc.CreateElement("neon_storage");
            doc.AppendChild(docNode);
            var cdataSection = doc.CreateCDataSection(sValue);
            doc.DocumentElement.AppendChild(cdataSection);
            return doc.OuterXml;
        }

        private static string FromXML(string sXML)
        {

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sXML);
                // InnerText joins all text under the root, which returns the CDATA content
                // unescaped.
                return doc.DocumentElement.InnerText;
            }
            catch { }


            // Any load failure, such as malformed XML or a missing root element, returns an empty
            // string instead of an exception.
            return "";
        }

        /// <summary>
        /// With no document given, the method falls back to the active document; if that lookup
        /// throws, the error is logged and null is returned.
        /// </summary>
        public static UiApi.NeonFormulasData Read(Microsoft.Office.Interop.Word.Document oDoc=null)
        {
            if (oDoc.IsNull())
            {
                try
                {
                    oDoc = ThisAddIn.m_oApplication.ActiveDocument;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, LogLevel.Error);
                    return null;
                }
            }

            var sData = Read(oDoc, GetFormulaCacheId());

            // A null result (nothing stored) and a blank result (the part could not be parsed)
            // both lead to a null return.
            if (!String.IsNullOrWhiteSpace(sData))
            {
                // The data is unzipped before JSON deserialization, which reverses Write, and
                // FromList then runs on the result as the counterpart of the ToList call in Write.
                UiApi.NeonFormulasData neonFormulaObj = JsonConvert.DeserializeObject<UiApi.NeonFormulasData>(sData.Unzip(), StringCompression.PrivateMembersSerializer());

                if (neonFormulaObj.NotNull())
                {
                    neonFormulaObj.FromList();
                }

                return neonFormulaObj;
            }

            return null;
        }

        /// <summary>
        /// Every piece of formula data is stored under this fixed name, so each Write replaces the
        /// formula data saved before it.
        /// </summary>
        private static string GetFormulaCacheId()
        {
            return "62C57C99-3DBA-4362-B387-D1A16CE34D47";
        }

        public static void Write(UiApi.NeonFormulasData oFormulaData, Microsoft.Office.Interop.Word.Document oDoc=null)
        {

            // Unlike Read, there is no try/catch here, so a failing ActiveDocument lookup reaches
            // the caller.
            if (oDoc.IsNull())
            {
                oDoc = ThisAddIn.m_oApplication.ActiveDocument;
            }

            // ToList changes oFormulaData itself before it is serialized.
            oFormulaData.ToList();
            var sFormulaData = JsonConvert.SerializeObject(oFormulaData, StringCompression.PrivateMembersSerializer()).Zip();
            Write(oDoc, GetFormulaCacheId(), sFormulaData);
        }

        #endregion

    }
}
