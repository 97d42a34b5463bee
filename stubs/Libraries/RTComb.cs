// Stand-in for RT.Comb: Provider.Sql.Create() makes sequential ("COMB") Guids for SQL Server.
// SQL Server orders uniqueidentifier values by bytes 10..15 first, then 8..9, 6..7, 4..5, 0..3,
// so the timestamp (milliseconds since 1970-01-01 UTC, 48 bits, big-endian) goes into bytes
// 10..15 and the other bytes are random. Each call gets a timestamp larger than the previous
// one (bumped by one millisecond when the clock has not moved on), so Guids made one after
// another sort in creation order under SqlGuid comparison.
using System;
using System.Security.Cryptography;

namespace RT.Comb
{
    public static class Provider
    {
        public static SqlCombProvider Sql { get; } = new SqlCombProvider();
    }

    public class SqlCombProvider
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        private readonly object _lock = new object();
        private long _lastTimestamp;

        public Guid Create()
        {
            byte[] bytes = new byte[16];
            long timestamp;
            lock (_lock)
            {
                _random.GetBytes(bytes);
                timestamp = (DateTime.UtcNow - _epoch).Ticks / TimeSpan.TicksPerMillisecond;
                if (timestamp <= _lastTimestamp)
                {
                    timestamp = _lastTimestamp + 1;
                }
                _lastTimestamp = timestamp;
            }

            for (int i = 0; i < 6; i++)
            {
                bytes[15 - i] = (byte)(timestamp >> (8 * i));
            }
            // Version 4 and RFC 4122 variant bits, as in a random Guid.
            bytes[7] = (byte)((bytes[7] & 0x0F) | 0x40);
            bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
            return new Guid(bytes);
        }
    }
}
