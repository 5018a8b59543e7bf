using System;

namespace Google.Protobuf
{
    /// <summary>
    /// Represents a single field in a message. This type contains compatibility for both
    /// generated code and "dynamic" messages (for example for JSON parsing).
    /// </summary>
    /// <typeparam name="TTarget">The type of message containing this extension</typeparam>
    /// <typeparam name="TValue">The type of the value in this extension field</typeparam>
    public sealed partial class Extension<TTarget, TValue>
        : Extension
        where TTarget : IExtendableMessage<TTarget>
    {
        /// <summary>
        /// The field number identifies the extension. The codec supplies the tag, the default value
        /// and the read and write logic.
        /// </summary>
        public Extension(int fieldNumber,
                         FieldCodec<TValue> codec) : base(fieldNumber)
        {
            this.codec = codec;
        }

        internal TValue DefaultValue => codec.DefaultValue;
        internal override Type TargetType => typeof(TTarget);

        /// <summary>
        /// Each message gets a fresh holder that starts at the codec default with no value set.
        /// </summary>
        internal override IExtensionValue CreateValue() => new ExtensionValue<TValue>(codec);
    }
}
