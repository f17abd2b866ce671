/*
 * Table row that stores one log entry, copying the LogEntry fields into columns of the same names.
 */
using SQLite;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Mono;
using SQLiteNetExtensions.Attributes;
using System;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
    [Preserve(AllMembers = true)]
    public class SqlLogEntry
    {
        /// <summary>
        /// The copy constructor leaves Id unset; the database assigns it on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public string Message { get; set; }
        public Severity Severity { get; set; }
        public DateTime Timestamp { get; set; }
        public string Caller { get; set; }
        public int LineNumber { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// Parameterless constructor that lets the ORM create instances when reading rows.
        /// </summary>
        public SqlLogEntry()
        {}

        public SqlLogEntry(LogEntry logEntry)
        {
            Message = logEntry.Message;
            Severity = logEntry.Severity;
            Timestamp = logEntry.Timestamp;
            Caller = logEntry.Caller;
            LineNumber = logEntry.LineNumber;
            Path = logEntry.Path;
        }
    }
}
