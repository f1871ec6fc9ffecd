namespace Brimerel.Torrerix.Adapt.Signature
{
   /// <summary>
   /// Constants that are only visible internal
   /// </summary>
   internal static class Constants
   {
      /// <summary>
      /// Logger Name 
      /// </summary>
      internal static class Logger
      {
         /// <summary>
         /// Name of the logger
         /// </summary>
         internal const string Name = "Adapt.Signature";
      }

      /// <summary>
      /// Bounds for trigger intervals in minutes. The upper bound is 7 × 24 × 60 = 10080, one week.
      /// </summary>
      internal static class TriggerInterval
      {
         internal const int MinValueInMin = 1;  // 1 minute
         internal const int MaxValueInMin = 10080; // max 1 week
      }

      /// <summary>
      /// Tokens for resolving relevant information
      /// </summary>
      internal static class Tokens
      {
         /// <summary>
         /// Placeholders are plain strings, angle brackets included. Changing their text means
         /// templates that still use the old text stop being replaced.
         /// </summary>
         internal const string NewId = "<NewId>";
         internal const string Ipc = "<Ipc>";
         internal const string Instrument = "<Instrument>";
         internal const string DeviceId = "<DeviceId>";
         internal const string IsAboutDeviceId = "<IsAboutDeviceId>";
         internal const string ParentDeviceId = "<ParentDeviceId>";
         internal const string DeviceName = "<DeviceName>";
         internal const string DeviceSerialNo = "<DeviceSerialNo>";
         internal const string DeviceModel = "<DeviceModel>";
         internal const string DeviceMaterialId = "<DeviceMaterialId>";
         internal const string DeviceDescription = "<DeviceDescription>";
         internal const string DeviceType = "<DeviceType>";
         internal const string EventTime = "<EventTime>";
         internal const string EventCategory = "<EventCategory>";
         internal const string EventMessage = "<EventMessage>";
         internal const string DriverIdOrModelNo = "<DriverIdOrModelNo>";
      }

      internal static class InstrumentPropertyNames
      {
         internal const string Connection = "Connection";
         internal const string DemandsFulfilled = "DemandsFulfilled";
         internal const string SymbolTable = "SymbolTable";
      }

      internal static class SignaturePropertyDefinition
      {
         internal const string TimeStart = "TimeStart";
         internal const string TimeEnd = "TimeEnd";
      }

      /// <summary>
      /// Definition for the Signature and all kind of properties to be used
      /// </summary>
      internal static class SignatureDefinition
      {
         /// <summary>
         /// Compared by exact string equality with the graph node Type in the generator, so
         /// spelling and case must match the template.
         /// </summary>
         internal const string owlOntology = "owl:Ontology";
         internal const string adaptSignature = "adapt:Signature";
         /// <summary>
         /// The JSON-LD keyword naming a node's type.
         /// </summary>
         internal const string atType = "@type";
         internal const string adaptScalar = "adapt:Scalar";
      }

      /// <summary>
      /// AdditionalData dictionary items Names
      /// </summary>
      internal static class AdditionalData
      {
         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "aggregation"
         /// </summary>
         internal const string TypeName = "type";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "trigger"
         /// </summary>
         internal const string TriggerName = "trigger";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "triggerAuditTrailMessageResourceId"
         /// </summary>
         internal const string TriggerAuditTrailMessageResourceId = "triggerAuditTrailMessageResourceId";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "triggerAuditTrailMessageText"
         /// </summary>
         internal const string TriggerAuditTrailMessageText = "triggerAuditTrailMessageText";

         /// <summary>
         /// The name of the context annotation property for device targeted by the trigger message -> "triggerAuditTrailDevice"
         /// </summary>
         internal const string TriggerAuditTrailDevice = "triggerAuditTrailDevice";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "isAbout"
         /// </summary>
         internal const string IsAboutName = "isAbout";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "intervalInMinutes"
         /// </summary>
         internal const string IntervalInMinutesName = "intervalInMinutes";

         /// <summary>
         /// The name of the context annotation property, that specifies how data should get aggregated -> "cmUnit"
         /// </summary>
         internal const string CmUnitName = "cmUnit";

         /// <summary>
         /// Poll Event Type "always"
         /// </summary>
         internal const string TriggerAlways = "always";

         /// <summary>
         /// Poll Event Type "changed"
         /// </summary>
         internal const string TriggerChanged = "changed";

         /// <summary>
         /// Poll Event Type "running"
         /// </summary>
         internal const string TriggerRunning = "running";

         /// <summary>
         /// The name of the context annotation property, that specifies the conditional match -> "match"
         /// </summary>
         internal const string MatchProperty = "match";

         /// <summary>
         /// The name of the context annotation property, that specifies a macro -> "macros"
         /// </summary>
         internal const string MacrosProperty = "macros";

         /// <summary>
         /// Name identifying that a property belongs to a device -> "isAboutDevice"
         /// </summary>
         internal const string IsAboutDeviceProperty = "isAboutDevice";

         internal static class Value
         {
            internal const string aggregation = "aggregation";
         }
      }

      /// <summary>
      /// Trigger Event Type
      /// </summary>
      internal enum EventTriggerType
      {
         /// <summary>
         /// Trigger Event type Message Text
         /// </summary>
         MessageText,

         /// <summary>
         /// Trigger Event type Resource Id
         /// </summary>
         ResourceId
      }

      /// <summary>
      /// Math functions
      /// </summary>
      internal static class MathFunctions
      {
         /// <summary>
         /// min
         /// </summary>
         internal const string Min = "min";

         /// <summary>
         /// max
         /// </summary>
         internal const string Max = "max";
      }

      /// <summary>
      /// FilePathes that are of interest
      /// </summary>
      internal static class FilePath
      {
         /// <summary>
         /// A relative path with a Windows separator. It is interpreted relative to whatever base
         /// the loader combines it with.
         /// </summary>
         internal const string TemplatesSignature = "Templates\\signature.json";
      }

      internal static class TemplateFileName
      {
         internal const string specification = "specification.jsonld";
         internal const string declaration = "declaration.json";
      }

      internal static class CmSymbolName
      {
         internal const string System = "System";
         /// <summary>
         /// Both DriverID and ModelNo are read from the root device, and DriverID is tried first.
         /// </summary>
         internal const string DriverIdPropertyName = "DriverID";
         internal const string ModelNoPropertyName = "ModelNo";
         internal const string DeviceTypePropertyName = "DeviceType";
         internal const string SerialNumberPropertyName = "SerialNumber";
         /// <summary>
         /// A second spelling of the serial number property, kept alongside SerialNumber.
         /// </summary>
         internal const string SerialNoPropertyName = "SerialNo";
      }
   }
}
