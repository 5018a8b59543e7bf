namespace Google.Protobuf
{
    /// <summary>
    /// Interface for a Protocol Buffers message, supporting
    /// parsing from <see cref="CodedInputStream"/>and writing to <see cref="CodedOutputStream"/>.
    /// </summary>
    /// <remarks>
    /// This interface is implemented by all generated message classes.
    /// It includes methods for writing out the message to streams etc,
    /// but (deliberately) it does not expose all the functionality
    /// available on the full generated classes.
    /// (So for example, there is no Parser here.)
    /// It only exposes members which are required by
    /// the generated code or hand-written code which delegates to
    /// it. This allows different implementations of messages: the
    /// standard engine which generates all the appropriate code, the
    /// light runtime version which does the same but doesn't reference
    /// Descriptor/FieldDescriptor etc, and reflection-only form
    /// (such as for ImmutableMessages).
    ///
    /// For a "full" interface, see <see cref="IMessage{T}"/>.
    /// </remarks>
    public interface IMessage
    {
        /// <summary>
        /// Merges the data from the specified coded input stream with the current message.
        /// </summary>
        /// <remarks>
        /// See the user guide for precise merge semantics.
        /// </remarks>
        void MergeFrom(CodedInputStream input);

        /// <summary>
        /// Writes the data to the given coded output stream.
        /// </summary>
        /// <param name="output">Coded output stream to write the data to. Must not be null.</param>
        void WriteTo(CodedOutputStream output);

        /// <summary>
        /// Calculates the size of this message in Protocol Buffer wire format, in bytes.
        /// </summary>
        /// <returns>The number of bytes required to write this message
        /// to a coded output stream.</returns>
        int CalculateSize();

        /// <summary>
        /// Descriptor for this message. All instances are expected to return the same descriptor,
        /// and for generated types this will be an explicitly typed value.
        /// </summary>
        Reflection.MessageDescriptor Descriptor { get; }
    }

    /// <summary>
    /// Generic interface for a Protocol Buffers message.
    /// This is implemented by all generated message classes.
    /// (Hand-written classes should implement <see cref="IMessage"/>.)
    /// </summary>
    public interface IMessage<T> : IMessage, System.IEquatable<T>, IDeepCloneable<T>
        where T : IMessage<T>
    {
        /// <summary>
        /// Merges the given message into this one.
        /// </summary>
        /// <remarks>
        /// See the user guide for precise merge semantics.
        /// </remarks>
        /// <param name="message">The message to merge with this one. Must not be null.</param>
        void MergeFrom(T message);
    }
}
