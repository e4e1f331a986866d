using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// MD5 digest (RFC 1321) of a data source, compared by value so that a reused view can skip a
    /// rebind when the digest is unchanged.
    /// </summary>
    public sealed class MD5Data : IEquatable<MD5Data>
    {
        private readonly byte[] _hash;

        public MD5Data(byte[] data)
        {
            _hash = MD5.HashData(data);
        }

        /// <summary>
        /// Each float is hashed as its four little-endian bytes.
        /// </summary>
        public MD5Data(IEnumerable<float> data)
        {
            var values = new List<float>(data);
            var bytes = new byte[values.Count * 4];
            for (int i = 0; i < values.Count; i++)
            {
                BinaryPrimitives.WriteSingleLittleEndian(bytes.AsSpan(i * 4), values[i]);
            }
            _hash = MD5.HashData(bytes);
        }

        public bool Equals(MD5Data other)
        {
            return other is not null && _hash.AsSpan().SequenceEqual(other._hash);
        }

        public override bool Equals(object obj) => Equals(obj as MD5Data);

        public override int GetHashCode() => BitConverter.ToInt32(_hash, 0);

        public static bool operator ==(MD5Data a, MD5Data b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(MD5Data a, MD5Data b) => !(a == b);
    }
}
