/*
 * Defines two protobuf message classes: one holds a nested configuration message, two int counts,
 * a version string and two timestamps, and the other holds three strings and three flags. Each
 * class stores fields in private backing fields behind properties and implements the
 * Google.Protobuf message contract: Parser and Descriptor for lookup, Clone for deep copy, Equals
 * and GetHashCode for value comparison, CalculateSize with WriteTo for output, and two MergeFrom
 * overloads for combining or parsing. Output and parsing pass through the library's buffer path,
 * which calls back into the explicit IBufferMessage methods where the field-by-field work happens.
 * Fields at their proto3 default are skipped on write, hash and merge, and unrecognized input is
 * kept in _unknownFields so a read-then-write round trip preserves it.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy {

  #region Messages
  /// <summary>
  /// Sealed message type with six fields numbered 1 to 6. Three of them (the configuration and both
  /// timestamps) are nested messages held as nullable references, so null means absent. The two
  /// counts and the version string are never null and use 0 and empty as their absent state.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class RegionInfoProto : pb::IMessage<RegionInfoProto>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser created once per type. Its factory builds an empty instance that ParseFrom
    /// then fills through MergeFrom, so callers write RegionInfoProto.Parser.ParseFrom(bytes)
    /// rather than constructing and merging by hand.
    /// </summary>
    private static readonly pb::MessageParser<RegionInfoProto> _parser = new pb::MessageParser<RegionInfoProto>(() => new RegionInfoProto());
    /// <summary>
    /// Holds fields read from input whose tag this class does not recognize. It stays null until
    /// the first such field arrives. It is carried through clone, equality, hashing, size and
    /// write, so unrecognized data survives a parse-and-reserialize round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RegionInfoProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Resolved by position from the reflection class's file descriptor, so this index must match
      // the message's declaration order in the schema. Reflection-based tools such as the JSON
      // formatter read it.
      get { return global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionalProxyReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionInfoProto() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionInfoProto(RegionInfoProto other) : this() {
      // Deep copy: nested messages are cloned rather than shared, so mutating the copy's
      // configuration or timestamps never affects the source. Null stays null.
      regionConfiguration_ = other.regionConfiguration_ != null ? other.regionConfiguration_.Clone() : null;
      numberOfMembers_ = other.numberOfMembers_;
      lastUpdate_ = other.lastUpdate_ != null ? other.lastUpdate_.Clone() : null;
      // Ints are copied by value and strings are immutable, so no clone is needed for these.
      proxyVersion_ = other.proxyVersion_;
      numberOfActiveMembers_ = other.numberOfActiveMembers_;
      lastRecordChange_ = other.lastRecordChange_ != null ? other.lastRecordChange_.Clone() : null;
      // Unknown fields are cloned as well, so a copy serializes to the same bytes as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionInfoProto Clone() {
      // Returns an independent deep copy via the copy constructor.
      return new RegionInfoProto(this);
    }

    /// <summary>Field number for the "RegionConfiguration" field.</summary>
    public const int RegionConfigurationFieldNumber = 1;
    /// <summary>
    /// Null until set, parsed or merged. Writing and sizing test this backing field, not the
    /// property, to decide whether the field is present.
    /// </summary>
    private global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionConfigurationProto regionConfiguration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionConfigurationProto RegionConfiguration {
      get { return regionConfiguration_; }
      set {
        regionConfiguration_ = value;
      }
    }

    /// <summary>Field number for the "NumberOfMembers" field.</summary>
    public const int NumberOfMembersFieldNumber = 2;
    /// <summary>
    /// Plain int32 with no range check. Negative values are accepted and serialized.
    /// </summary>
    private int numberOfMembers_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int NumberOfMembers {
      get { return numberOfMembers_; }
      set {
        numberOfMembers_ = value;
      }
    }

    /// <summary>Field number for the "LastUpdate" field.</summary>
    public const int LastUpdateFieldNumber = 3;
    /// <summary>
    /// Well-known Timestamp message, with null meaning absent. A default Timestamp assigned here is
    /// still written, as an empty nested message, because presence is tested by reference rather
    /// than by content.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdate {
      get { return lastUpdate_; }
      set {
        lastUpdate_ = value;
      }
    }

    /// <summary>Field number for the "ProxyVersion" field.</summary>
    public const int ProxyVersionFieldNumber = 4;
    /// <summary>
    /// Starts empty rather than null, so the Length checks below never hit a null reference.
    /// </summary>
    private string proxyVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ProxyVersion {
      get { return proxyVersion_; }
      set {
        // Null is rejected with an ArgumentNullException. Assign an empty string to clear the
        // field instead.
        proxyVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "NumberOfActiveMembers" field.</summary>
    public const int NumberOfActiveMembersFieldNumber = 5;
    private int numberOfActiveMembers_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int NumberOfActiveMembers {
      get { return numberOfActiveMembers_; }
      set {
        numberOfActiveMembers_ = value;
      }
    }

    /// <summary>Field number for the "LastRecordChange" field.</summary>
    public const int LastRecordChangeFieldNumber = 6;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastRecordChange_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastRecordChange {
      get { return lastRecordChange_; }
      set {
        lastRecordChange_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Arguments that are not a RegionInfoProto become null through the as cast and so compare
      // unequal.
      return Equals(other as RegionInfoProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RegionInfoProto other) {
      // Null check first, then a reference shortcut that skips the field comparison when both
      // sides are the same instance.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Nested messages and timestamps compare by value through their own Equals. object.Equals
      // treats two nulls as equal and one null as unequal.
      if (!object.Equals(RegionConfiguration, other.RegionConfiguration)) return false;
      if (NumberOfMembers != other.NumberOfMembers) return false;
      if (!object.Equals(LastUpdate, other.LastUpdate)) return false;
      if (ProxyVersion != other.ProxyVersion) return false;
      if (NumberOfActiveMembers != other.NumberOfActiveMembers) return false;
      if (!object.Equals(LastRecordChange, other.LastRecordChange)) return false;
      // Unknown fields take part in equality, so two messages with identical known fields but
      // different unrecognized input are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, following the same presence rule as
      // writing. For example, a message whose only set field is NumberOfMembers = 5 hashes to 1 ^
      // 5.GetHashCode(), which is 1 ^ 5 = 4. Equal messages always hash equally because defaults
      // are skipped the same way on both sides.
      int hash = 1;
      if (regionConfiguration_ != null) hash ^= RegionConfiguration.GetHashCode();
      if (NumberOfMembers != 0) hash ^= NumberOfMembers.GetHashCode();
      if (lastUpdate_ != null) hash ^= LastUpdate.GetHashCode();
      if (ProxyVersion.Length != 0) hash ^= ProxyVersion.GetHashCode();
      if (NumberOfActiveMembers != 0) hash ^= NumberOfActiveMembers.GetHashCode();
      if (lastRecordChange_ != null) hash ^= LastRecordChange.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON text meant for logs and debugging, not a wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the library's buffer writer, which calls InternalWriteTo below. CalculateSize
      // must agree byte for byte with what that method writes.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and only when not at default. Each raw
      // tag is (field number << 3) | wire type: 10 is field 1 length-delimited, 16 is field 2
      // varint, 26, 34 and 50 are fields 3, 4 and 6 length-delimited, and 40 is field 5 varint.
      if (regionConfiguration_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(RegionConfiguration);
      }
      if (NumberOfMembers != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(NumberOfMembers);
      }
      if (lastUpdate_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(LastUpdate);
      }
      if (ProxyVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ProxyVersion);
      }
      if (NumberOfActiveMembers != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(NumberOfActiveMembers);
      }
      if (lastRecordChange_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(LastRecordChange);
      }
      // Unrecognized fields are appended after the known ones.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo field by field. The leading 1 in each term is the tag byte, which
      // fits in one byte because every field number here is below 16. For example, NumberOfMembers
      // = 300 is a two-byte varint and adds 1 + 2 = 3, while a negative count such as -1 is
      // encoded as a ten-byte varint and adds 11.
      int size = 0;
      if (regionConfiguration_ != null) {
        // Message size includes the nested message's length prefix as well as its encoded bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RegionConfiguration);
      }
      if (NumberOfMembers != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumberOfMembers);
      }
      if (lastUpdate_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastUpdate);
      }
      if (ProxyVersion.Length != 0) {
        // String size includes its length prefix: ProxyVersion = "abc" adds 1 tag byte + 1 length
        // byte + 3 data bytes = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProxyVersion);
      }
      if (NumberOfActiveMembers != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumberOfActiveMembers);
      }
      if (lastRecordChange_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastRecordChange);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RegionInfoProto other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Nested messages merge recursively rather than being replaced. A missing target is created
      // first, then the other message's set fields are layered onto it, so fields set only on this
      // side survive.
      if (other.regionConfiguration_ != null) {
        if (regionConfiguration_ == null) {
          RegionConfiguration = new global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionConfigurationProto();
        }
        RegionConfiguration.MergeFrom(other.RegionConfiguration);
      }
      // Scalars overwrite only when the other side is non-default, so merging can never reset a
      // count to 0 or the version to empty. To clear a field, assign it directly.
      if (other.NumberOfMembers != 0) {
        NumberOfMembers = other.NumberOfMembers;
      }
      if (other.lastUpdate_ != null) {
        if (lastUpdate_ == null) {
          LastUpdate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastUpdate.MergeFrom(other.LastUpdate);
      }
      if (other.ProxyVersion.Length != 0) {
        ProxyVersion = other.ProxyVersion;
      }
      if (other.NumberOfActiveMembers != 0) {
        NumberOfActiveMembers = other.NumberOfActiveMembers;
      }
      if (other.lastRecordChange_ != null) {
        if (lastRecordChange_ == null) {
          LastRecordChange = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastRecordChange.MergeFrom(other.LastRecordChange);
      }
      // Unknown fields from both sides are combined: this instance's are kept and the other's are
      // added.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Parses from the stream through the library's buffer reader, which calls InternalMergeFrom.
      // Parsing merges into existing state rather than clearing it first.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop. Tags not matched below, including
      // a known field number arriving with a different wire type, are stored as unknown fields
      // instead of failing.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // A repeated occurrence of a message field merges into the instance created by the first
          // one. A repeated scalar such as tag 16 simply overwrites, so the last value wins.
          case 10: {
            if (regionConfiguration_ == null) {
              RegionConfiguration = new global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionConfigurationProto();
            }
            input.ReadMessage(RegionConfiguration);
            break;
          }
          case 16: {
            NumberOfMembers = input.ReadInt32();
            break;
          }
          case 26: {
            if (lastUpdate_ == null) {
              LastUpdate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastUpdate);
            break;
          }
          case 34: {
            // Reads a length-prefixed UTF-8 string into the field.
            ProxyVersion = input.ReadString();
            break;
          }
          case 40: {
            NumberOfActiveMembers = input.ReadInt32();
            break;
          }
          case 50: {
            if (lastRecordChange_ == null) {
              LastRecordChange = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastRecordChange);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Sealed message type with three string fields (1, 3 and 4) and three bool fields (2, 5 and 6).
  /// None of them is a nested message, so copying, merging and parsing involve no recursion.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class RegionMemberProto : pb::IMessage<RegionMemberProto>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Same parser pattern as above: one shared instance whose factory yields an empty message.
    /// </summary>
    private static readonly pb::MessageParser<RegionMemberProto> _parser = new pb::MessageParser<RegionMemberProto>(() => new RegionMemberProto());
    /// <summary>
    /// Collects unrecognized input fields; null until one is read.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RegionMemberProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 in the reflection class's file descriptor, which must follow the schema's message
      // order.
      get { return global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionalProxyReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionMemberProto() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionMemberProto(RegionMemberProto other) : this() {
      // All fields are strings or bools, so a field-by-field copy is already fully independent.
      // Only the unknown field set needs its own clone.
      name_ = other.name_;
      isProxy_ = other.isProxy_;
      regionId_ = other.regionId_;
      computerId_ = other.computerId_;
      isConnected_ = other.isConnected_;
      isDeleted_ = other.isDeleted_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegionMemberProto Clone() {
      return new RegionMemberProto(this);
    }

    /// <summary>Field number for the "Name" field.</summary>
    public const int NameFieldNumber = 1;
    /// <summary>
    /// Initialized to empty and guarded by a null-rejecting setter, so Name is never null and its
    /// Length checks are safe.
    /// </summary>
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "IsProxy" field.</summary>
    public const int IsProxyFieldNumber = 2;
    /// <summary>
    /// False doubles as "not set": a false value is never written, hashed or merged.
    /// </summary>
    private bool isProxy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsProxy {
      get { return isProxy_; }
      set {
        isProxy_ = value;
      }
    }

    /// <summary>Field number for the "RegionId" field.</summary>
    public const int RegionIdFieldNumber = 3;
    private string regionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RegionId {
      get { return regionId_; }
      set {
        regionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ComputerId" field.</summary>
    public const int ComputerIdFieldNumber = 4;
    private string computerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ComputerId {
      get { return computerId_; }
      set {
        computerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "IsConnected" field.</summary>
    public const int IsConnectedFieldNumber = 5;
    private bool isConnected_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsConnected {
      get { return isConnected_; }
      set {
        isConnected_ = value;
      }
    }

    /// <summary>Field number for the "IsDeleted" field.</summary>
    public const int IsDeletedFieldNumber = 6;
    private bool isDeleted_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsDeleted {
      get { return isDeleted_; }
      set {
        isDeleted_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any argument that is null or not a RegionMemberProto compares unequal.
      return Equals(other as RegionMemberProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RegionMemberProto other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by content through the == operator. All six fields and the unknown fields
      // must match for equality.
      if (Name != other.Name) return false;
      if (IsProxy != other.IsProxy) return false;
      if (RegionId != other.RegionId) return false;
      if (ComputerId != other.ComputerId) return false;
      if (IsConnected != other.IsConnected) return false;
      if (IsDeleted != other.IsDeleted) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XOR of non-default field hashes, seeded with 1. With only IsProxy = true, the hash is 1 ^
      // true.GetHashCode(), which is 1 ^ 1 = 0, so zero is a legitimate hash value here.
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (IsProxy != false) hash ^= IsProxy.GetHashCode();
      if (RegionId.Length != 0) hash ^= RegionId.GetHashCode();
      if (ComputerId.Length != 0) hash ^= ComputerId.GetHashCode();
      if (IsConnected != false) hash ^= IsConnected.GetHashCode();
      if (IsDeleted != false) hash ^= IsDeleted.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Written in field order. Tags 10, 26 and 34 are length-delimited strings for fields 1, 3
      // and 4, while 16, 40 and 48 are varint bools for fields 2, 5 and 6. A true bool is written
      // as the single byte 1.
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (IsProxy != false) {
        output.WriteRawTag(16);
        output.WriteBool(IsProxy);
      }
      if (RegionId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(RegionId);
      }
      if (ComputerId.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ComputerId);
      }
      if (IsConnected != false) {
        output.WriteRawTag(40);
        output.WriteBool(IsConnected);
      }
      if (IsDeleted != false) {
        output.WriteRawTag(48);
        output.WriteBool(IsDeleted);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) {
        // Name = "node" adds 1 tag byte + 1 length byte + 4 data bytes = 6.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (IsProxy != false) {
        // A true bool always costs two bytes: one tag byte and one varint byte holding 1.
        size += 1 + 1;
      }
      if (RegionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RegionId);
      }
      if (ComputerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ComputerId);
      }
      if (IsConnected != false) {
        size += 1 + 1;
      }
      if (IsDeleted != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RegionMemberProto other) {
      if (other == null) {
        return;
      }
      // Only non-empty strings and true flags overwrite, so merging cannot turn a flag back to
      // false or blank out a string. Clear those by assigning directly.
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.IsProxy != false) {
        IsProxy = other.IsProxy;
      }
      if (other.RegionId.Length != 0) {
        RegionId = other.RegionId;
      }
      if (other.ComputerId.Length != 0) {
        ComputerId = other.ComputerId;
      }
      if (other.IsConnected != false) {
        IsConnected = other.IsConnected;
      }
      if (other.IsDeleted != false) {
        IsDeleted = other.IsDeleted;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads into this instance, merging over any values already present.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until end of input. A flag sent explicitly as false is still assigned here,
      // even though the writer never emits one, and unrecognized tags are kept rather than
      // rejected.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
          case 16: {
            IsProxy = input.ReadBool();
            break;
          }
          case 26: {
            RegionId = input.ReadString();
            break;
          }
          case 34: {
            ComputerId = input.ReadString();
            break;
          }
          case 40: {
            IsConnected = input.ReadBool();
            break;
          }
          // Field 6 uses tag 48, the varint wire type. The same field number arriving as a
          // length-delimited tag falls to the default branch instead.
          case 48: {
            IsDeleted = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
