/*
 * Keeps recent exceptions in a list guarded by a lock on that list. Records older than the keep
 * time are dropped on every write and read, and the oldest record is dropped when the list is
 * full. Without a given maximum, the cap is Int32.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallerel.Utils
{
    public class ErrorRecorder
    {
        private readonly int _maxRecords;
        private readonly TimeSpan _timeToKeep;
        private readonly List<ErrorRecord> _records = new List<ErrorRecord>();

        public ErrorRecorder(TimeSpan timeToKeep) : this (timeToKeep, Int32.MaxValue)
        {
        }

        public ErrorRecorder(TimeSpan timeToKeep, int maxRecords)
        {
            _timeToKeep = timeToKeep;
            _maxRecords = maxRecords;
        }

        public ErrorRecord Record(Exception exception)
        {
            lock (_records)
            {
                PruneStaleRecord();

                // Pruning runs first, so stale records free space before a live one is evicted.
                // With a cap of 3 and three fresh records, the oldest is removed and the count
                // stays 3.
                if (_records.Count == _maxRecords)
                {
                    _records.RemoveAt(0);
                }

                var record = new ErrorRecord(exception);

                _records.Add(record);

                return record;
            }
        }

        public IEnumerable<ErrorRecord> GetRecords()
        {
            lock (_records)
            {
                PruneStaleRecord();
                // A copy is returned, so records added later do not change what the caller holds.
                return _records.ToList().AsReadOnly();
            }
        }

        private void PruneStaleRecord()
        {
            // The same thread may re-enter this lock, so calls from Record and GetRecords do not
            // block. A record is stale once its time plus the keep time is earlier than now.
            lock (_records)
            {
                var currentTime = SystemTime.UtcNow();

                _records.Where(r => r.RecordedAt.Add(_timeToKeep) < currentTime)
                        .ToList()
                        .ForEach(r => _records.Remove(r));
            }
        }
    }
}
