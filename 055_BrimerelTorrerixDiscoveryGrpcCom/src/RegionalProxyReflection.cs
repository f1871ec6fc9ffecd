#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using System;
using Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

namespace Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy {
  /// <summary>Holder for reflection information generated from Protos/regional-proxy.proto</summary>
  public static class RegionalProxyReflection {

    /// <summary>
    /// Backing field for Descriptor. Only the static constructor assigns it, and only once, so
    /// every reader gets the same FileDescriptor instance for as long as the process runs.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// The first read of this property, or of any other static member here, starts the static
    /// constructor. If that constructor throws, for instance because the Base64 text is malformed
    /// or the descriptor fails validation, this access and every later one throw
    /// TypeInitializationException rather than returning null.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No lock is needed here: the runtime finishes the type initializer before any thread can
      // run this getter, so the field is never seen unset.
      get { return descriptor; }
    }
    
    /// <summary>
    /// Work happens in a fixed order: first decode the text to bytes, then build the descriptor
    /// from them. Reading TimestampReflection.Descriptor and CommonReflection.Descriptor inside the
    /// build call starts their own static initialization first, so both dependencies are complete
    /// when FromGeneratedCode uses them. Each inner table entry names a message class, its static
    /// Parser, and its property names in field order. RegionInfoProto, for example, lists six
    /// names, from RegionConfiguration through LastRecordChange. The four trailing nulls in each
    /// entry mean that message has no oneofs, nested enums, extensions or nested messages to map.
    /// </summary>
    static RegionalProxyReflection() {
      // string.Concat joins the literal pieces, in the order written, into one Base64 text before
      // decoding, so no piece may be reordered or edited. Any change alters the decoded bytes and
      // either makes FromBase64String throw FormatException or yields a descriptor that the
      // runtime rejects or reads differently. The resulting array holds a serialized
      // FileDescriptorProto, which is the form FromGeneratedCode expects.
      byte[] descriptorData = global::System.Convert.FromBase64String(
              string.Concat(
                  "ChtQcm90b3MvcmVnaW9uYWwtcHJveHkucHJvdG8SI3RoZXJtb2Zpc2hlci5j",
                  "aHJvbWVsZW9uZGlzY292ZXJ5LnYxGh9nb29nbGUvcHJvdG9idWYvdGltZXN0",
                  "YW1wLnByb3RvGhNwcm90b3MvY29tbW9uLnByb3RvIqECCg9SZWdpb25JbmZv",
                  "UHJvdG8SWgoTUmVnaW9uQ29uZmlndXJhdGlvbhgBIAEoCzI9LnRoZXJtb2Zp",
                  "c2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLlJlZ2lvbkNvbmZpZ3VyYXRp",
                  "b25Qcm90bxIXCg9OdW1iZXJPZk1lbWJlcnMYAiABKAUSLgoKTGFzdFVwZGF0",
                  "ZRgDIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASFAoMUHJveHlW",
                  "ZXJzaW9uGAQgASgJEh0KFU51bWJlck9mQWN0aXZlTWVtYmVycxgFIAEoBRI0",
                  "ChBMYXN0UmVjb3JkQ2hhbmdlGAYgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRp",
                  "bWVzdGFtcCKAAQoRUmVnaW9uTWVtYmVyUHJvdG8SDAoETmFtZRgBIAEoCRIP",
                  "CgdJc1Byb3h5GAIgASgIEhAKCFJlZ2lvbklkGAMgASgJEhIKCkNvbXB1dGVy",
                  "SWQYBCABKAkSEwoLSXNDb25uZWN0ZWQYBSABKAgSEQoJSXNEZWxldGVkGAYg",
                  "ASgIInsKDUNvbXB1dGVyUHJvdG8SDAoETmFtZRgBIAEoCRIPCgdWZXJzaW9u",
                  "GAIgASgJEi4KCkxhc3RVcGRhdGUYAyABKAsyGi5nb29nbGUucHJvdG9idWYu",
                  "VGltZXN0YW1wEgoKAklkGAQgASgJEg8KB0FsaWFzZXMYBSADKAkivAEKFkdl",
                  "dFJlZ2lvbnNSZXF1ZXN0UHJvdG8STQoMUGFnZVNldHRpbmdzGAEgASgLMjcu",
                  "dGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3ZlcnkudjEuUGFnaW5nUmVx",
                  "dWVzdFByb3RvElMKEEZpbHRlclBhcmFtZXRlcnMYAiADKAsyOS50aGVybW9m",
                  "aXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5GaWx0ZXJQYXJhbWV0ZXJQ",
                  "cm90byKsAQoXR2V0UmVnaW9uc1Jlc3BvbnNlUHJvdG8SSgoIUGFnZUluZm8Y",
                  "ASABKAsyOC50aGVybW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5Q",
                  "YWdpbmdSZXNwb25zZVByb3RvEkUKB1JlZ2lvbnMYAiADKAsyNC50aGVybW9m",
                  "aXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5SZWdpb25JbmZvUHJvdG8i",
                  "vAEKFkdldE1lbWJlcnNSZXF1ZXN0UHJvdG8STQoMUGFnZVNldHRpbmdzGAEg",
                  "ASgLMjcudGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3ZlcnkudjEuUGFn",
                  "aW5nUmVxdWVzdFByb3RvElMKEEZpbHRlclBhcmFtZXRlcnMYAiADKAsyOS50",
                  "aGVybW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5GaWx0ZXJQYXJh",
                  "bWV0ZXJQcm90byLaAQoYR2V0Q29tcHV0ZXJzUmVxdWVzdFByb3RvEk0KDFBh",
                  "Z2VTZXR0aW5ncxgBIAEoCzI3LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlz",
                  "Y292ZXJ5LnYxLlBhZ2luZ1JlcXVlc3RQcm90bxJTChBGaWx0ZXJQYXJhbWV0",
                  "ZXJzGAIgAygLMjkudGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3Zlcnku",
                  "djEuRmlsdGVyUGFyYW1ldGVyUHJvdG8SGgoSTm90QXNzaWduZWRBc1Byb3h5",
                  "GAMgASgIIq4BChdHZXRNZW1iZXJzUmVzcG9uc2VQcm90bxJKCghQYWdlSW5m",
                  "bxgBIAEoCzI4LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYx",
                  "LlBhZ2luZ1Jlc3BvbnNlUHJvdG8SRwoHTWVtYmVycxgCIAMoCzI2LnRoZXJt",
                  "b2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLlJlZ2lvbk1lbWJlclBy",
                  "b3RvIq4BChlHZXRDb21wdXRlcnNSZXNwb25zZVByb3RvEkoKCFBhZ2VJbmZv",
                  "GAEgASgLMjgudGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3ZlcnkudjEu",
                  "UGFnaW5nUmVzcG9uc2VQcm90bxJFCglDb21wdXRlcnMYAiADKAsyMi50aGVy",
                  "bW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5Db21wdXRlclByb3Rv",
                  "ImgKIENyZWF0ZU9yVXBkYXRlUmVnaW9uUmVxdWVzdFByb3RvEkQKBlJlZ2lv",
                  "bhgBIAEoCzI0LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYx",
                  "LlJlZ2lvbkluZm9Qcm90byKKAQohQ3JlYXRlT3JVcGRhdGVSZWdpb25SZXNw",
                  "b25zZVByb3RvElkKD09wZXJhdGlvblJlc3VsdBgBIAEoCzJALnRoZXJtb2Zp",
                  "c2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLldyaXRlT3BlcmF0aW9uUmVz",
                  "cG9uc2VQcm90bxIKCgJJZBgCIAEoCSI9ChlEZWxldGVSZWdpb25zUmVxdWVz",
                  "dFByb3RvEgsKA0lkcxgBIAMoCRITCgtGb3JjZURlbGV0ZRgCIAEoCCJ1ChpE",
                  "ZWxldGVSZWdpb25zUmVzcG9uc2VQcm90bxJXCg9PcGVyYXRpb25SZXN1bHQY",
                  "ASADKAsyPi50aGVybW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5E",
                  "ZWxldGVSZWdpb25SZXNwb25zZVByb3RvItIBChlEZWxldGVSZWdpb25SZXNw",
                  "b25zZVByb3RvEgoKAklkGAEgASgJElkKD09wZXJhdGlvblJlc3VsdBgCIAEo",
                  "CzJALnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLldyaXRl",
                  "T3BlcmF0aW9uUmVzcG9uc2VQcm90bxJOCg5EZWxldGVkTWVtYmVycxgDIAMo",
                  "CzI2LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLlJlZ2lv",
                  "bk1lbWJlclByb3RvIoEBCiRBZGRPclVwZGF0ZVJlZ2lvbk1lbWJlcnNSZXF1",
                  "ZXN0UHJvdG8SRwoHTWVtYmVycxgBIAMoCzI2LnRoZXJtb2Zpc2hlci5jaHJv",
                  "bWVsZW9uZGlzY292ZXJ5LnYxLlJlZ2lvbk1lbWJlclByb3RvEhAKCFJlZ2lv",
                  "bklkGAIgASgJIoIBCiVBZGRPclVwZGF0ZVJlZ2lvbk1lbWJlcnNSZXNwb25z",
                  "ZVByb3RvElkKD09wZXJhdGlvblJlc3VsdBgBIAEoCzJALnRoZXJtb2Zpc2hl",
                  "ci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLldyaXRlT3BlcmF0aW9uUmVzcG9u",
                  "c2VQcm90byJJCh9EZWxldGVSZWdpb25NZW1iZXJzUmVxdWVzdFByb3RvEhQK",
                  "DE1lbWJlcnNOYW1lcxgBIAMoCRIQCghSZWdpb25JZBgCIAEoCSJ9CiBEZWxl",
                  "dGVSZWdpb25NZW1iZXJzUmVzcG9uc2VQcm90bxJZCg9PcGVyYXRpb25SZXN1",
                  "bHQYASABKAsyQC50aGVybW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52",
                  "MS5Xcml0ZU9wZXJhdGlvblJlc3BvbnNlUHJvdG8y0ggKFFJlZ2lvbmFsUHJv",
                  "eHlTZXJ2aWNlEocBCgpHZXRSZWdpb25zEjsudGhlcm1vZmlzaGVyLmNocm9t",
                  "ZWxlb25kaXNjb3ZlcnkudjEuR2V0UmVnaW9uc1JlcXVlc3RQcm90bxo8LnRo",
                  "ZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLkdldFJlZ2lvbnNS",
                  "ZXNwb25zZVByb3RvEokBCgpHZXRNZW1iZXJzEjsudGhlcm1vZmlzaGVyLmNo",
                  "cm9tZWxlb25kaXNjb3ZlcnkudjEuR2V0TWVtYmVyc1JlcXVlc3RQcm90bxo8",
                  "LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLkdldE1lbWJl",
                  "cnNSZXNwb25zZVByb3RvMAESpQEKFENyZWF0ZU9yVXBkYXRlUmVnaW9uEkUu",
                  "dGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3ZlcnkudjEuQ3JlYXRlT3JV",
                  "cGRhdGVSZWdpb25SZXF1ZXN0UHJvdG8aRi50aGVybW9maXNoZXIuY2hyb21l",
                  "bGVvbmRpc2NvdmVyeS52MS5DcmVhdGVPclVwZGF0ZVJlZ2lvblJlc3BvbnNl",
                  "UHJvdG8SkAEKDURlbGV0ZVJlZ2lvbnMSPi50aGVybW9maXNoZXIuY2hyb21l",
                  "bGVvbmRpc2NvdmVyeS52MS5EZWxldGVSZWdpb25zUmVxdWVzdFByb3RvGj8u",
                  "dGhlcm1vZmlzaGVyLmNocm9tZWxlb25kaXNjb3ZlcnkudjEuRGVsZXRlUmVn",
                  "aW9uc1Jlc3BvbnNlUHJvdG8SsQEKGEFkZE9yVXBkYXRlUmVnaW9uTWVtYmVy",
                  "cxJJLnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLkFkZE9y",
                  "VXBkYXRlUmVnaW9uTWVtYmVyc1JlcXVlc3RQcm90bxpKLnRoZXJtb2Zpc2hl",
                  "ci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLkFkZE9yVXBkYXRlUmVnaW9uTWVt",
                  "YmVyc1Jlc3BvbnNlUHJvdG8SogEKE0RlbGV0ZVJlZ2lvbk1lbWJlcnMSRC50",
                  "aGVybW9maXNoZXIuY2hyb21lbGVvbmRpc2NvdmVyeS52MS5EZWxldGVSZWdp",
                  "b25NZW1iZXJzUmVxdWVzdFByb3RvGkUudGhlcm1vZmlzaGVyLmNocm9tZWxl",
                  "b25kaXNjb3ZlcnkudjEuRGVsZXRlUmVnaW9uTWVtYmVyc1Jlc3BvbnNlUHJv",
                  "dG8SjwEKDEdldENvbXB1dGVycxI9LnRoZXJtb2Zpc2hlci5jaHJvbWVsZW9u",
                  "ZGlzY292ZXJ5LnYxLkdldENvbXB1dGVyc1JlcXVlc3RQcm90bxo+LnRoZXJt",
                  "b2Zpc2hlci5jaHJvbWVsZW9uZGlzY292ZXJ5LnYxLkdldENvbXB1dGVyc1Jl",
                  "c3BvbnNlUHJvdG8wAUI7qgI4VGhlcm1vLkNocm9tZWxlb24uRGlzY292ZXJ5",
                  "LkdycGMuQ29tbW9uLlYxLlJlZ2lvbmFsUHJveHlQAWIGcHJvdG8z"));
      // The second argument lists the already built descriptors of the files this one depends on,
      // so that type references inside it can be resolved. The outer GeneratedClrTypeInfo passes
      // null for top-level enums and extensions, so none are mapped. Its inner array has 18
      // entries, one per message class. The runtime pairs these entries by position with the
      // message types declared in the decoded data. Adding, removing or reordering an entry
      // without the matching change in the Base64 text therefore ties descriptors to the wrong
      // classes and property names. The resulting descriptor is stored once and never replaced.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.CommonReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionInfoProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionInfoProto.Parser, new[]{ "RegionConfiguration", "NumberOfMembers", "LastUpdate", "ProxyVersion", "NumberOfActiveMembers", "LastRecordChange" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionMemberProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.RegionMemberProto.Parser, new[]{ "Name", "IsProxy", "RegionId", "ComputerId", "IsConnected", "IsDeleted" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.ComputerProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.ComputerProto.Parser, new[]{ "Name", "Version", "LastUpdate", "Id", "Aliases" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetRegionsRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetRegionsRequestProto.Parser, new[]{ "PageSettings", "FilterParameters" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetRegionsResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetRegionsResponseProto.Parser, new[]{ "PageInfo", "Regions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetMembersRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetMembersRequestProto.Parser, new[]{ "PageSettings", "FilterParameters" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetComputersRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetComputersRequestProto.Parser, new[]{ "PageSettings", "FilterParameters", "NotAssignedAsProxy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetMembersResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetMembersResponseProto.Parser, new[]{ "PageInfo", "Members" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetComputersResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.GetComputersResponseProto.Parser, new[]{ "PageInfo", "Computers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.CreateOrUpdateRegionRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.CreateOrUpdateRegionRequestProto.Parser, new[]{ "Region" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.CreateOrUpdateRegionResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.CreateOrUpdateRegionResponseProto.Parser, new[]{ "OperationResult", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionsRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionsRequestProto.Parser, new[]{ "Ids", "ForceDelete" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionsResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionsResponseProto.Parser, new[]{ "OperationResult" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionResponseProto.Parser, new[]{ "Id", "OperationResult", "DeletedMembers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.AddOrUpdateRegionMembersRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.AddOrUpdateRegionMembersRequestProto.Parser, new[]{ "Members", "RegionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.AddOrUpdateRegionMembersResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.AddOrUpdateRegionMembersResponseProto.Parser, new[]{ "OperationResult" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionMembersRequestProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionMembersRequestProto.Parser, new[]{ "MembersNames", "RegionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionMembersResponseProto), global::Brimerel.Torrerix.Discovery.Grpc.Common.V1.RegionalProxy.DeleteRegionMembersResponseProto.Parser, new[]{ "OperationResult" }, null, null, null, null)
          }));
    }
  }
}

#endregion Designer generated code
