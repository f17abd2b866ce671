/*
 * Log target that writes entries to an SQLite table in the background. Log starts LogAsync without
 * waiting for it. Entries below the minimum severity, or raised by this class's own logging, are
 * dropped, and storage failures are reported through Logger rather than thrown. While the
 * connection function yields null, entries wait in a bounded queue that drops the oldest on
 * overflow. The next call that gets a connection writes the queued entries first, then its own.
 */
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Debugging.Log;
using Prinonor.Common.Extensions;
using SQLiteNetExtensionsAsync;
using System;
using System.Collections.Concurrent;

namespace Prinonor.Common.Sqlite.Utils.SqlLogger
{
    public sealed class SqlLogTarget : ILogTarget
    {
        public const uint DefaultMaxBufferSize = 100;

        private readonly Func<Task<SQLiteAsyncConnection>> _connectionFunction;
        private readonly ConcurrentQueue<LogEntry> _buffer = new ConcurrentQueue<LogEntry>();
        private readonly Severity _minSeverity;
        private readonly uint _maxBufferSize;
        public SqlLogTarget(Func<Task<SQLiteAsyncConnection>> connectionFunction, Severity minSeverity = Severity.Information, uint maxBufferSize = DefaultMaxBufferSize)
        {
            _connectionFunction = connectionFunction.NotNull();
            _minSeverity = minSeverity;
            _maxBufferSize = maxBufferSize;
        }

        public void Log(LogEntry entry)
        {
            LogAsync(entry).FireAndForget();
        }

        private async Task LogAsync(LogEntry entry)
        {
            // Skips entries whose caller is this class's own LogAsync or LimitQueueSize, both of
            // which log through Logger, and entries below the minimum severity, which defaults to
            // Information.
            if (IsLogMethod(entry) || entry.Severity < _minSeverity)
            {
                return;
            }

            try
            {
                await DoLog(entry).AnyContext();
            }
            catch (Exception e)
            {
                Logger.Error("Could not save log entry in Database! " + e);
            }

        }
        
        private static bool IsLogMethod(LogEntry entry)
        {
            // Matches on the caller name and the file name, so any method named LogAsync or
            // LimitQueueSize in a file ending SqlLogTarget.cs is skipped.
            return (entry.Caller == nameof(LogAsync) || entry.Caller == nameof(LimitQueueSize))
                   && entry.Path.EndsWith(nameof(SqlLogTarget) + ".cs");
        }

        private async Task DoLog(LogEntry entry)
        {
            var connection = await _connectionFunction().AnyContext();
            if (connection == null)
            {
                _buffer.Enqueue(entry);
                LimitQueueSize();
                return;
            }
            
            // Buffered entries are inserted before the current one. If an insert fails, the drain
            // stops and the later entries stay queued.
            while (_buffer.TryDequeue(out var json))
            {
                await connection.InsertAsync(new SqlLogEntry(json)).AnyContext();
            }
                
            await connection.InsertAsync(new SqlLogEntry(entry)).AnyContext();
        }

        

        private void LimitQueueSize()
        {
            // Trims the oldest entries until at most _maxBufferSize remain; with the default of
            // 100, a 101st entry drops the oldest one. The loop also stops if another thread has
            // emptied the queue.
            if (_buffer.Count <= _maxBufferSize) return;
            Logger.Warning(
                "Keine Connection zum Loggen vorhanden und Nachrichtenpuffer übergelaufen! Datenbankkonnektivität überprüfen oder die Puffergröße erhöhen.");
            while (_buffer.Count > _maxBufferSize && _buffer.TryDequeue(out var _)) {}
        }
    }
}
