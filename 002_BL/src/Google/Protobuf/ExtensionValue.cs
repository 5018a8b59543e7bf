/*
 * Holds one singular extension field value together with the codec that reads, writes and sizes
 * it. Presence is decided by the hasValue flag, not by comparing with the default value. Reading,
 * merging and SetValue turn the flag on, and while it is off CalculateSize and WriteTo produce
 * nothing. For example, a set varint field with tag 8 and value 150 sizes to 1 + 2 = 3 bytes.
 */
namespace Google.Protobuf
{
    using System;

    internal sealed partial class ExtensionValue<T> : IExtensionValue, IEquatable<IExtensionValue>, IDeepCloneable<IExtensionValue>
    {
        /// <summary>
        /// A new value starts at the codec's default with hasValue false, so GetValue returns that
        /// default.
        /// </summary>
        internal ExtensionValue(FieldCodec<T> codec)
        {
            this.codec = codec;
            field = codec.DefaultValue;
        }

        public int CalculateSize()
        {
            if (!hasValue)
            {
                return 0;
            }
            // A set field is counted even when it equals the default, matching WriteTo.
            return CodedOutputStream.ComputeRawVarint32Size(codec.Tag) + codec.ValueSizeCalculator(field)
                + (codec.EndTag != 0 ? CodedOutputStream.ComputeRawVarint32Size(codec.EndTag) : 0);
        }

        public IExtensionValue Clone()
        {
            // Values that implement IDeepCloneable, such as messages, are deep-copied so the clone
            // shares nothing with the original. Other values are copied as they are.
            return new ExtensionValue<T>(codec) { hasValue = hasValue, field = (field as IDeepCloneable<T>) != null ? (field as IDeepCloneable<T>).Clone() : field };
        }

        public bool Equals(IExtensionValue other)
        {
            if (this == other)
            {
                return true;
            }
            var otherValue = other as ExtensionValue<T>;
            // Two values match only when their codecs are equal, their presence flags are the same
            // and their values are equal.
            return otherValue != null
                   && this.codec.Equals(otherValue.codec)
                   && this.hasValue.Equals(otherValue.hasValue)
                   && object.Equals(this.field, otherValue.field);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + hasValue.GetHashCode();
            hash = hash * 31 + field.GetHashCode();
            hash = hash * 31 + codec.GetHashCode();
            return hash;
        }

        public void MergeFrom(CodedInputStream input)
        {
            // Presence is set before the merge, so a value read from the wire counts as set even
            // when it equals the default.
            hasValue = true;
            codec.ValueMerger(input, ref field);
        }

        public void MergeFrom(IExtensionValue value)
        {
            var other = value as ExtensionValue<T>;
            if (other != null && other.hasValue)
            {
                // A value from an unset other is ignored. Otherwise presence turns on only if the
                // codec's merger reports a change.
                hasValue |= codec.FieldMerger(ref field, other.field);
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            if (hasValue)
            {
                output.WriteTag(codec.Tag);
                codec.ValueWriter(output, field);
                if (codec.EndTag != 0)
                {
                    output.WriteTag(codec.EndTag);
                }
            }
        }

        public T GetValue() => field;

        public void SetValue(T value)
        {
            hasValue = true;
            field = value;
        }

        public bool HasValue => hasValue;
    }
}
