/*
 * Small shared utilities: null tests, GZip text compression, JSON settings that serialize fields,
 * a log in the temp folder, the sign-in token and reconnecting, a progress title kept in statics,
 * and marshalling onto the UI thread. ProgressScope writes to Logger, and ServerConnectivity
 * reconnects with the token held in NeonGlobals.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SpotlightCommon.Server;

namespace SpotlightCommon
{
    public enum LogLevel
    {
        Error,
        WARN
    }

    public static class NeonExtensions
    {
        /// <summary>
        /// An extension method is a static call, so this works on a null receiver and returns true.
        /// </summary>
        public static bool IsNull(this object oValue)
        {
            return oValue == null;
        }

        public static bool NotNull(this object oValue)
        {
            return oValue != null;
        }

        // `using static` brings no extension method into a simple-name call: these two serve
        // those callers.
        public static bool IsNull<T>(T oValue)
        {
            // For a non-nullable value type T this comparison is always false.
            return oValue == null;
        }

        public static bool NotNull<T>(T oValue)
        {
            return oValue != null;
        }

        // StringCompression's methods as extensions; that class holds them in the plain form that
        // `using static` callers need.
        public static string Zip(this string sText)
        {
            return StringCompression.Zip(sText);
        }

        public static string Unzip(this string sZipped)
        {
            return StringCompression.Unzip(sZipped);
        }
    }

    public static class StringCompression
    {
        /// <summary>
        /// GZip of the UTF-8 bytes, as Base64.
        /// </summary>
        public static string Zip(string sText)
        {
            using (var oOutput = new MemoryStream())
            {
                using (var oZip = new GZipStream(oOutput, CompressionMode.Compress))
                {
                    byte[] arBytes = Encoding.UTF8.GetBytes(sText);
                    oZip.Write(arBytes, 0, arBytes.Length);
                }
                // Runs after the inner using has closed the GZipStream, which flushes the last
                // compressed bytes and the trailer; ToArray still works on the closed
                // MemoryStream.
                return Convert.ToBase64String(oOutput.ToArray());
            }
        }

        public static string Unzip(string sZipped)
        {
            // Input that is not Base64 throws FormatException, and input that is not GZip throws
            // while reading; neither is caught here.
            using (var oZip = new GZipStream(new MemoryStream(Convert.FromBase64String(sZipped)), CompressionMode.Decompress))
            using (var oReader = new StreamReader(oZip, Encoding.UTF8))
                return oReader.ReadToEnd();
        }

        /// <summary>
        /// Settings whose contract reads and writes every field, private ones included, and no
        /// properties.
        /// </summary>
        public static JsonSerializerSettings PrivateMembersSerializer()
        {
            return new JsonSerializerSettings { ContractResolver = new PrivateMembersResolver() };
        }

        private class PrivateMembersResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type oType, MemberSerialization eMemberSerialization)
            {
                // Only fields are listed, so auto-properties travel under their backing-field
                // names, and private fields declared in base classes are left out because
                // GetFields does not return them.
                return oType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Select(oField =>
                    {
                        JsonProperty oProperty = CreateProperty(oField, eMemberSerialization);
                        // Forced on for every field, readonly and private ones included, whatever
                        // the default contract would decide.
                        oProperty.Readable = oProperty.Writable = true;
                        return oProperty;
                    }).ToList();
            }
        }
    }

    public static class Logger
    {
        private static readonly string m_sLogFile = Path.Combine(Path.GetTempPath(), "SpotlightCommon.log");

        public static void Log(Exception oException, LogLevel eLevel = LogLevel.Error)
        {
            Log(oException.ToString(), eLevel);
        }

        public static void Log(string sMessage, LogLevel eLevel)
        {
            try
            {
                // Each call opens the file, appends one line and closes it; a write that fails
                // with IOException, such as a file held by another process, drops the line
                // silently.
                File.AppendAllText(m_sLogFile, $"{DateTime.Now:s} {eLevel} {sMessage}{Environment.NewLine}");
            }
            catch (IOException) { }
        }
    }

    public static class NeonGlobals
    {
        public enum EBRAccess
        {
            DISABLED,
            FORMULA_BASED_REPORTING
        }

        /// <summary>
        /// Empty until sign-in.
        /// </summary>
        public static string authToken = "";

        public static EBRAccess IsExcelFormulaBasedReportingEnabled()
        {
            return ReportingServer.IsFormulaBasedReportingEnabled() ? EBRAccess.FORMULA_BASED_REPORTING : EBRAccess.DISABLED;
        }
    }

    public static class ServerConnectivity
    {
        public static bool ForceReconnect()
        {
            // Connects anew on every call with the token stored at that moment; callers stop and
            // notify the user when it returns false.
            return ReportingServer.Connect(NeonGlobals.authToken);
        }
    }

    /// <summary>
    /// Keeps the title and summary of the work in progress and logs them; no window is shown.
    /// </summary>
    public class ProgressScope : IDisposable
    {
        /// <summary>
        /// Shared by all scopes: each constructor saves the old title and Dispose restores it, so
        /// nested scopes must end inner first. For example, with an outer "Refreshing" and an inner
        /// "Saving", disposing the inner scope leaves Title at "Refreshing".
        /// </summary>
        public static string Title { get; private set; }
        public static string Summary { get; private set; }

        private readonly string m_sPreviousTitle;

        public ProgressScope(bool bShowProgress, string sTitle, bool bCancelable = false)
        {
            m_sPreviousTitle = Title;
            Title = sTitle;
            Logger.Log(sTitle, LogLevel.WARN);
        }

        public static void UpdateSummary(string sSummary)
        {
            // Summary is kept after the scope ends, because Dispose resets only the title.
            Summary = sSummary;
            Logger.Log($"{Title}: {sSummary}", LogLevel.WARN);
        }

        public void Dispose()
        {
            Title = m_sPreviousTitle;
        }
    }

    /// <summary>
    /// Runs work on the UI thread recorded when the add-in started.
    /// </summary>
    public static class MainUIThread
    {
        /// <summary>
        /// Null when Record has not run or the recording thread had no synchronization context; in
        /// that case Invoke always runs the work inline.
        /// </summary>
        private static SynchronizationContext m_oContext;
        private static int m_iThreadId;

        public static void Record()
        {
            m_oContext = SynchronizationContext.Current;
            m_iThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public static void Invoke(Delegate oAction, bool bWait)
        {
            // Work also runs inline on the recorded thread. From any other thread, Send blocks
            // until the UI thread has run the work, while Post returns at once and its exceptions
            // never reach the caller. DynamicInvoke wraps an exception thrown by the work in
            // TargetInvocationException.
            if (m_oContext.IsNull() || Thread.CurrentThread.ManagedThreadId == m_iThreadId)
                oAction.DynamicInvoke();
            else if (bWait)
                m_oContext.Send(_ => oAction.DynamicInvoke(), null);
            else
                m_oContext.Post(_ => oAction.DynamicInvoke(), null);
        }
    }
}
