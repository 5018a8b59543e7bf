namespace Google.Protobuf
{
	/// <summary>
	/// Encodes and writes protocol message fields.
	/// </summary>
	public sealed partial class CodedOutputStream : System.IDisposable
	{
		/// <summary>
		/// An exception that indicates that there is no more space in the buffer
		/// when attempting to write a flat byte array to a <c>CodedOutputStream</c> that has
		/// no output stream.
		/// </summary>
		public sealed class OutOfSpaceException : System.IO.IOException
		{
			/// <summary>
			/// Only this library can raise it. Being an IOException, handlers for IOException catch
			/// it too.
			/// </summary>
			internal OutOfSpaceException()
				: base("CodedOutputStream was writing to a flat byte array and ran out of space.")
			{
			}
		}
	}
}
