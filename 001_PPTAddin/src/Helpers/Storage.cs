/*
 * Stores strings in the Tags of PowerPoint slides, presentations and shapes, under names taken
 * from the Keys enum, and the Ex variants work on any Tags object directly. Reads return null and
 * deletes return false when the tag call throws. The formula cache pair saves NeonFormulasData in
 * a slide's FormulaCache tag: it serializes the data to JSON including private members, compresses
 * it with Zip, and defaults to the active window's slide. Reading reverses these steps.
 */
using System;
using System.Linq;

using Microsoft.Office.Interop.PowerPoint;

using Newtonsoft.Json;
using static SpotlightCommon.NeonExtensions;
using static SpotlightCommon.StringCompression;
using SpotlightCommon;
using SpotlightCommon.UiApi;

namespace PPTAddIn.Helpers
{
	public class Storage
	{
		public enum Keys
		{
			NumberFormat,
			UnformattedValue,
			FormulaCache
		}

		/// <summary>
		/// The tag name is the enum member's own name, so renaming a Keys member stops existing
		/// tags from being found.
		/// </summary>
		private static string Key2String(Keys eKey)
		{
			return eKey.ToString();
		}

		public static bool Delete(Slide oSlide, Keys eKey)
		{
			return DeleteEx(oSlide.Tags, Key2String(eKey));
		}

		public static bool DeleteEx(Microsoft.Office.Interop.PowerPoint.Tags oTags, string sName)
		{
			try
			{
				oTags.Delete(sName);
				return true;
			}
			catch { }

			return false;
		}

		public static string Read(Slide oSlide, Keys eKey)
		{
			return ReadEx(oSlide.Tags, Key2String(eKey));
		}

		public static string ReadEx(Microsoft.Office.Interop.PowerPoint.Tags oTags, string sName)
		{
			try
			{
				return oTags[sName];
			}
			catch { }
			return null;
		}

		public static void Write(Slide oSlide, Keys eKey, string sValue)
		{
			WriteEx(oSlide.Tags, Key2String(eKey), sValue);
		}

		public static void WriteEx(Microsoft.Office.Interop.PowerPoint.Tags oTags, string sKey, string sValue)
		{
			if (!string.IsNullOrWhiteSpace(oTags[sKey])) oTags.Delete(sKey);

			oTags.Add(sKey, sValue);

		}

		public static bool Delete(Presentation oBook, Keys eKey)
		{
			return DeleteEx(oBook.Tags, Key2String(eKey));
		}

		public static string Read(Presentation oBook, Keys eKey)
		{
			return ReadEx(oBook.Tags, Key2String(eKey));
		}

		public static void Write(Presentation oBook, Keys eKey, string sValue)
		{
			WriteEx(oBook.Tags, Key2String(eKey), sValue);
		}
		public static bool Delete(Shape oShape, Keys eKey)
		{
			return DeleteEx(oShape.Tags, Key2String(eKey));
		}

		public static string Read(Shape oShape, Keys eKey)
		{
			return ReadEx(oShape.Tags, Key2String(eKey));
		}

		public static void Write(Shape oShape, Keys eKey, string sValue)
		{
			WriteEx(oShape.Tags, Key2String(eKey), sValue);
		}

		public static NeonFormulasData Read(Slide oSlide = null)
		{
			if (IsNull(oSlide))
			{
				try
				{
					// With no slide given, the slide shown in the active window is used; if that
					// lookup throws, the error is logged and null is returned.
					oSlide = ThisAddIn.m_oApplication.ActiveWindow.View.Slide;
				}
				catch (Exception exc)
				{
					Logger.Log(exc, LogLevel.Error);
					return null;
				}
			}

			var sCache = Read(oSlide, Keys.FormulaCache);
			if (!string.IsNullOrWhiteSpace(sCache))
			{
				var oFormulaData = JsonConvert.DeserializeObject<NeonFormulasData>(Unzip(sCache), PrivateMembersSerializer());
				// FromList here is the counterpart of the ToList call that Write makes before
				// serializing.
				if (NotNull(oFormulaData)) oFormulaData.FromList();
				return oFormulaData;
			}
			return null;
		}

		public static void Write(NeonFormulasData oFormulaData, Slide oSlide = null)
		{
			if (IsNull(oSlide))
			{
				// This lookup is not wrapped in a try, so here a failing active-slide lookup
				// reaches the caller.
				oSlide = ThisAddIn.m_oApplication.ActiveWindow.View.Slide;
			}

			oFormulaData.ToList();
			Write(oSlide, Keys.FormulaCache, Zip(JsonConvert.SerializeObject(oFormulaData, PrivateMembersSerializer())));
		}

	}
}
