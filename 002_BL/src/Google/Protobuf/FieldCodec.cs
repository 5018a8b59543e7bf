/*
 * Bundles the reader, writer, mergers and size function for one protobuf value type with its field
 * tag. For a single value, anything equal to DefaultValue produces no bytes at all. The
 * precomputed tagSize covers the start tag and, for groups, the end tag, so CalculateSizeWithTag
 * matches what WriteTagAndValue emits. Whether repeated values are packed is decided from the
 * tag's wire type when the codec is built.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using pbc = Google.Protobuf.Collections;
using pbr = Google.Protobuf.Reflection;
using scg = System.Collections.Generic;

namespace Google.Protobuf
{
    /// <summary>
    /// Encapsulates the logic for serializing and deserializing a single type
    /// at a time, with a tag. This is a bit like a Parser/Serializer pair rolled into one,
    /// but it's much simpler (and therefore easier to implement) than either of those (especially
    /// the Parser).
    /// </summary>
    public sealed partial class FieldCodec<T>
    {
        /// <summary>
        /// IsDefault compares through this protobuf-specific comparer instead of the type's own
        /// Equals.
        /// </summary>
        private static readonly EqualityComparer<T> EqualityComparer = ProtobufEqualityComparers.GetEqualityComparer<T>();
        // Only valid for non-nullable types.
        private static readonly bool TypeSupportsPacking = default(T) != null;

        /// <summary>
        /// The static constructor sets this to the empty string for string and to ByteString.Empty
        /// for ByteString. For any other type it stays default(T), such as 0 or null.
        /// </summary>
        internal static readonly T DefaultDefault;

        static FieldCodec()
        {
            if (typeof(T) == typeof(string))
            {
                DefaultDefault = (T)(object)"";
            }
            else if (typeof(T) == typeof(ByteString))
            {
                DefaultDefault = (T) (object)ByteString.Empty;
            }
        }

        internal static bool IsPackedRepeatedField(uint tag)
        {
            // A field is packed only when T is a value type and the tag's wire type is
            // length-delimited. For field 4 of an int codec, tag (4 << 3) | 2 = 34 is packed,
            // while tag 32 is not.
            return TypeSupportsPacking && WireFormat.GetTagWireType(tag) == WireFormat.WireType.LengthDelimited;
        }

        /// <summary>
        /// The size function ignores its argument and always returns fixedSize. FixedSize is
        /// assigned after the chained constructor runs, so it holds fixedSize whatever the chain
        /// stored.
        /// </summary>
        internal FieldCodec(Func<CodedInputStream, T> reader, Action<CodedOutputStream, T> writer, int fixedSize, uint tag) :
            this(reader, writer, x => fixedSize, tag, 0)
        {
            this.FixedSize = fixedSize;
        }

        /// <summary>
        /// Uses DefaultDefault, so a value is skipped when it equals the type's standard default.
        /// </summary>
        internal FieldCodec(Func<CodedInputStream, T> reader, Action<CodedOutputStream, T> writer, InputMerger inputMerger, ValuesMerger valuesMerger, Func<T, int> sizeCalculator, uint tag, uint endTag = 0)
            : this(reader, writer, inputMerger, valuesMerger, sizeCalculator, tag, endTag, DefaultDefault)
        {
        }

        internal FieldCodec(Func<CodedInputStream, T> reader, Action<CodedOutputStream, T> writer, InputMerger inputMerger, ValuesMerger valuesMerger, Func<T, int> sizeCalculator, uint tag, uint endTag,
            T defaultValue)
        {
            ValueReader = reader;
            ValueWriter = writer;
            ValueMerger = inputMerger;
            FieldMerger = valuesMerger;
            ValueSizeCalculator = sizeCalculator;
            FixedSize = 0;

            Tag = tag;
            EndTag = endTag;
            DefaultValue = defaultValue;
            // A group with start tag 11 and end tag 12 gives a tagSize of 1 + 1 = 2, and a plain
            // tag such as 8 gives 1.
            tagSize = CodedOutputStream.ComputeRawVarint32Size(tag);
            if (endTag != 0)
            {
                tagSize += CodedOutputStream.ComputeRawVarint32Size(endTag);
            }
            PackedRepeatedField = IsPackedRepeatedField(tag);
        }

        public void WriteTagAndValue(CodedOutputStream output, T value)
        {
            // A default value writes nothing, neither tag nor value.
            if (!IsDefault(value))
            {
                output.WriteTag(Tag);
                ValueWriter(output, value);
                if (EndTag != 0)
                {
                    output.WriteTag(EndTag);
                }
            }
        }

        public T Read(CodedInputStream input)
        {
            // Only the value is read here; the tag is not consumed.
            return ValueReader(input);
        }

        public int CalculateSizeWithTag(T value)
        {
            // For tag 8 and an int of 150, the size is 2 + 1 = 3. A default value gives 0, which
            // matches WriteTagAndValue.
            return IsDefault(value) ? 0 : ValueSizeCalculator(value) + tagSize;
        }

        private bool IsDefault(T value)
        {
            return EqualityComparer.Equals(value, DefaultValue);
        }
    }
}
