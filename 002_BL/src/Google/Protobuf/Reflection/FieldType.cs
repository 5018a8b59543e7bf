#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Google.Protobuf.Reflection {
  #region Enums

  /// <summary>
  /// The types of fields a message can hold.
  /// </summary>
  public enum FieldType {
    /// <summary>
    /// Starting at zero makes default(FieldType) Double.
    /// </summary>
    Double = 0,
    Float = 1,
    Int64 = 2,
    UInt64 = 3,
    Int32 = 4,
    Fixed64 = 5,
    Fixed32 = 6,
    Bool = 7,
    String = 8,
    Group = 9,
    Message = 10,
    Bytes = 11,
    UInt32 = 12,
    SFixed32 = 13,
    SFixed64 = 14,
    SInt32 = 15,
    SInt64 = 16,
    Enum = 17,
  }

  #endregion
}

#endregion Designer generated code
