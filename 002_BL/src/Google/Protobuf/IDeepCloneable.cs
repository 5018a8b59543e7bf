namespace Google.Protobuf
{
    /// <summary>
    /// Non-generic interface used to group IMessage implementations.
    /// </summary>
    public interface IDeepCloneable<T>
    {
        /// <summary>
        /// Creates a deep clone of this object. This may be typed or typeless, depending
        /// on the implementing class.
        /// No typeless guarantee is made here - that's only in IMessage.
        /// </summary>
        T Clone();
    }

    // Separated out just to make the code look cleaner; we only expect
    // FieldCodec to require these.
    internal interface IExtensionValue : System.IEquatable<IExtensionValue>, IDeepCloneable<IExtensionValue>
    {
        /// <summary>
        /// Reads encoded data from the stream into this extension value.
        /// </summary>
        void MergeFrom(CodedInputStream input);
        /// <summary>
        /// Merges another extension value's content into this one.
        /// </summary>
        void MergeFrom(IExtensionValue value);
        void WriteTo(CodedOutputStream output);
        /// <summary>
        /// Byte count that WriteTo would write, usable to size output before writing.
        /// </summary>
        int CalculateSize();
    }
}
