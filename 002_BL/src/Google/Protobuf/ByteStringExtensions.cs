using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace Google.Protobuf
{
    /// <summary>
    /// Immutable array of bytes.
    /// </summary>
    public sealed partial class ByteString : IEnumerable<byte>, IEquatable<ByteString>
    {
        /// <summary>
        /// Reads all remaining data of the given stream into a new <see cref="ByteString"/>, asynchronously.
        /// </summary>
        public static async Task<ByteString> FromStreamAsync(Stream stream, CancellationToken cancellationToken = default(CancellationToken))
        {
            ProtoPreconditions.CheckNotNull(stream, "stream");
            // A seekable stream presizes the buffer to the bytes remaining, and the checked cast
            // throws beyond int.MaxValue. A non-seekable stream starts at zero and grows.
            int capacity = stream.CanSeek ? checked((int)(stream.Length - stream.Position)) : 0;
            var memoryStream = new MemoryStream(capacity);
            await stream.CopyToAsync(memoryStream, 81920, cancellationToken);
            // When the data exactly fills the buffer it is used without a copy. Otherwise ToArray
            // returns a trimmed copy.
            byte[] bytes = memoryStream.Length == memoryStream.Capacity ? memoryStream.GetBuffer() : memoryStream.ToArray();
            // The memory stream is not used after this, so its buffer belongs to the new instance.
            return AttachBytes(bytes);
        }

        /// <summary>
        /// Internal use only.  Ensure that the provided memory is not mutated and belongs to this instance.
        /// </summary>
        internal static class Unsafe
        {
            /// <summary>
            /// Internal use only.  Ensure that the provided memory is not mutated and belongs to this instance.
            /// </summary>
            internal static ByteString FromBytes(byte[] bytes)
            {
                return new ByteString(bytes);
            }
        }
    }
}
