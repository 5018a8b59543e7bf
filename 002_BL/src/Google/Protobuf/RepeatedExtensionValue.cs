/*
 * Holds a repeated extension field as a RepeatedField list, plus the codec used for its elements.
 * Sizing, reading and writing are passed to the list together with that codec. Unlike the singular
 * value there is no presence flag, so an empty list sizes to and writes nothing. Merging always
 * appends and never replaces.
 */
namespace Google.Protobuf
{
    using Google.Protobuf.Collections;
    using System;
    using System.Collections.Generic;

    internal sealed partial class RepeatedExtensionValue<T> : IExtensionValue, IEquatable<IExtensionValue>, IDeepCloneable<IExtensionValue>
    {
        internal RepeatedExtensionValue(FieldCodec<T> codec)
        {
            this.codec = codec;
            field = new RepeatedField<T>();
        }

        public int CalculateSize()
        {
            return field.CalculateSize(codec);
        }

        public IExtensionValue Clone()
        {
            // The clone gets its own list, so adding to one list does not change the other.
            return new RepeatedExtensionValue<T>(codec) { field = field.Clone() };
        }

        public bool Equals(IExtensionValue other)
        {
            if (this == other)
            {
                return true;
            }
            var otherValue = other as RepeatedExtensionValue<T>;
            // The lists are compared element by element in order, and then the codecs are
            // compared.
            return otherValue != null
                && field.Equals(otherValue.field)
                && codec.Equals(otherValue.codec);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + field.GetHashCode();
            hash = hash * 31 + codec.GetHashCode();
            return hash;
        }

        public void MergeFrom(CodedInputStream input)
        {
            // Entries read from the input are appended after whatever the list already holds.
            field.AddEntriesFrom(input, codec);
        }

        public void MergeFrom(IExtensionValue value)
        {
            var other = value as RepeatedExtensionValue<T>;
            if (other != null)
            {
                // The cast selects the overload that appends a whole sequence, so the other list's
                // elements are added in order.
                field.Add((IEnumerable<T>)other.field);
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            field.WriteTo(output, codec);
        }

        public RepeatedField<T> GetValue()
        {
            // Returns the live list, so changes the caller makes show up in later writes and size
            // calculations.
            return field;
        }
    }
}
