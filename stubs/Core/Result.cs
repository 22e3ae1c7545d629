// Stand-in for the Welririx platform (not the real platform): Result, ResultSeverity,
// ResultException and Converter, written from the way the applets call them.
using System;
using System.Globalization;

namespace Welririx.Core
{
    /// <summary>How bad a Result is; everything below Error counts as success.</summary>
    public enum ResultSeverity
    {
        Success = 0,
        NoDataFound = 2,
        Error = 4,
        Severe = 5,
        Exception = 6
    }

    /// <summary>Outcome of an operation: a code, a severity and a message. Results add up.</summary>
    public class Result
    {
        private readonly long m_code;
        private readonly ResultSeverity m_severity;
        private readonly string m_message;

        private Result(long code, ResultSeverity severity, string message)
        {
            m_code = code;
            m_severity = severity;
            m_message = message ?? "";
        }

        public Result(object source, long code, ResultSeverity severity, string message)
            : this(code, severity, message)
        {
        }

        public Result(object source, long code, ResultSeverity severity, string message, Exception exception)
            : this(code, severity, exception == null ? message : message + " " + exception.Message)
        {
        }

        public static Result Success
        {
            get { return new Result(0, ResultSeverity.Success, ""); }
        }

        /// <summary>A successful result that says the record asked for was not there.</summary>
        public static Result NoDataFound(object source, string message)
        {
            return new Result(0, ResultSeverity.NoDataFound, message);
        }

        public long Code { get { return m_code; } }
        public ResultSeverity Severity { get { return m_severity; } }
        public string Message { get { return m_message; } }
        public bool IsSuccess { get { return m_severity < ResultSeverity.Error; } }
        public bool HasFailed { get { return !IsSuccess; } }
        public bool IsNoDataFound { get { return m_severity == ResultSeverity.NoDataFound; } }

        /// <summary>The sum carries the worse of the two; on a tie the later one.</summary>
        public static Result operator +(Result first, Result second)
        {
            if (first == null) return second ?? Success;
            if (second == null) return first;
            return second.m_severity >= first.m_severity ? second : first;
        }

        public override string ToString()
        {
            return m_severity + " " + m_code + ": " + m_message;
        }
    }

    /// <summary>Exception that carries a failed Result.</summary>
    public class ResultException : Exception
    {
        public ResultException(string message, Result result) : base(message)
        {
        }
    }

    /// <summary>Lenient conversions between the values that travel through controls and state.</summary>
    public static class Converter
    {
        public static string CastToString(object value)
        {
            if (value == null || value is DBNull) return "";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int CastToInt(object value)
        {
            if (value == null || value is DBNull) return 0;
            if (value is Enum) return Convert.ToInt32(value);
            int result;
            if (value is string)
                return int.TryParse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
            try { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
            catch (FormatException) { return 0; }
            catch (InvalidCastException) { return 0; }
            catch (OverflowException) { return 0; }
        }

        public static char CastToChar(object value)
        {
            if (value is char) return (char)value;
            string text = CastToString(value);
            return text.Length > 0 ? text[0] : '\0';
        }

        public static bool StringToBoolean(string value)
        {
            if (value == null) return false;
            switch (value.Trim().ToLowerInvariant())
            {
                case "true": case "1": case "yes": case "y": case "on": return true;
                default: return false;
            }
        }
    }
}
