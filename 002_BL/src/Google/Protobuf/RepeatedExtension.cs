using System;

namespace Google.Protobuf
{
    /// <summary>
    /// Represents a repeated field in a message. This type contains compatibility for both
    /// generated code and "dynamic" messages (for example for JSON parsing).
    /// </summary>
    /// <typeparam name="TTarget">The type of message containing this extension</typeparam>
    /// <typeparam name="TValue">The element type of the value in this repeated extension field</typeparam>
    public sealed partial class RepeatedExtension<TTarget, TValue>
        : Extension
        where TTarget : IExtendableMessage<TTarget>
    {
        /// <summary>
        /// The field number identifies the extension. The codec handles each element of the list.
        /// </summary>
        public RepeatedExtension(int fieldNumber,
                                 FieldCodec<TValue> codec) : base(fieldNumber)
        {
            this.codec = codec;
        }

        internal override Type TargetType => typeof(TTarget);

        /// <summary>
        /// Each message gets its own empty list holder, which is filled when parsing or merging.
        /// </summary>
        internal override IExtensionValue CreateValue() => new RepeatedExtensionValue<TValue>(codec);
    }
}
