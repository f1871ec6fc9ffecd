/*
 * Holds the string vocabulary used in specification JSON and the enums bound to it. Each constants
 * class groups the literal strings for one field, and each enum member carries an EnumMember
 * attribute naming one of those strings as its serialized form. SpecialTypeIRIs and
 * SpecificationTypes are the pair SpecificationJsonConverter translates between. The specification
 * type strings also feed Utils.GetTypeName.
 */
using System;
using System.Runtime.Serialization;

namespace Brimerel.Adapt.Specification.Contracts.Specifications.Misc
{
    #region Constants
    /// <summary>
    /// Values for actionCategory. Utils.ValidateAction demands a label and a message only for the
    /// OneC and OneS levels.
    /// </summary>
    public static class ActionablityConstants
    {
        public const string OneC = "adapt-t:_Actionability1C";
        public const string OneS = "adapt-t:_Actionability1S";
        public const string Two = "adapt-t:_Actionability2";
        public const string Three = "adapt-t:_Actionability3";
        public const string D = "adapt-t:_ActionabilityD";
    }

    public static class AggregatesAsConstants
    {
        public const string StandardDeviation = "adapt-t:_StandardDeviation";
        public const string Max = "adapt-t:_Max";
        public const string Min = "adapt-t:_Min";
        public const string Mean = "adapt-t:_Mean";
        public const string Count = "adapt-t:_Count";
    }

    /// <summary>
    /// Unlike the other groups, these use a "Result:" prefix rather than "adapt-t:".
    /// </summary>
    public static class MatchConstants
    {
        public const string Abort = "Result:Abort";
        public const string Fail = "Result:Fail";
        public const string Success = "Result:Success";
        public const string Error = "Result:Error";
        public const string SprayStabilityFailure = "Result:SprayStabilityFailure";
        public const string CalMixEvalFailure = "Result:CalMixEvalFailure";
        public const string DiagRunFail = "Result:DiagRunFail";
        public const string DiagRunPass = "Result:DiagRunPass";
        public const string CheckPassed = "Result:CheckPassed";
        public const string CheckFailed = "Result:CheckFailed";
    }

    /// <summary>
    /// Error here and ToStateConstants.Error are the same string, "adapt-t:_Error", so the text
    /// alone does not tell which field it came from.
    /// </summary>
    public static class SeverityConstants
    {
        public const string Info = "adapt-t:_Info";
        public const string Warning = "adapt-t:_Warn";
        public const string Error = "adapt-t:_Error";
        public const string Clear = "adapt-t:_Clear";
        public const string Fatal = "adapt-t:_Fatal";
    }
    public static class SpecialTypeIRIs
    {
        public const string OntologyTypeURI = "http://www.w3.org/2002/07/owl#Ontology";
        public const string OwlClassTypeURI = "http://www.w3.org/2002/07/owl#Class";
    }

    public static class SpecificationTypes
    {
        public const string OntologySpecificationType = "adapt:Ontology";
        public const string Procedure = "adapt:Procedure";
        public const string CalibrationSpecificationType = "adapt:CalibrationSpecification";
        public const string AcquisitionSpecificationType = "adapt:AcquisitionSpecification";
        public const string MechanicalProcessSpecificationType = "adapt:MechanicalProcessSpecification";
        public const string EquilibrationSpecificationType = "adapt:EquilibrationSpecification";
        public const string EvaluationSpecificationType = "adapt:EvaluationSpecification";
        public const string EventSpecificationType = "adapt:EventSpecification";
        public const string DeclarationSpecificationType = "adapt:DeclarationSpecification";
        public const string ObservationSpecificationType = "adapt:ObservationSpecification";
        public const string SettingsSpecificationType = "adapt:SettingSpecification";
        public const string StateChangeSpecificationType = "adapt:StateChangeSpecification";
        public const string UsageSpecificationType = "adapt:UsageSpecification";
        public const string AdaptSpecificationType = "adapt:AdaptVersionSpecification";
        /// <summary>
        /// Paired with SpecialTypeIRIs.OwlClassTypeURI in both directions of
        /// SpecificationJsonConverter.
        /// </summary>
        public const string OwlClassSpecificationType = "adapt:OwlClassSpecification";

        /// <summary>
        /// Only a wire form: on reading, formatString turns it into AdaptSpecificationType, so it
        /// is never used as a class name itself.
        /// </summary>
        public const string SPEC_Type = "adapt:Specification";
    }

    public static class ToStateConstants
    {
        public const string On = "adapt-t:_On";
        public const string Off = "adapt-t:_Off";
        public const string Ready = "adapt-t:_Ready";
        public const string Running = "adapt-t:_Running";
        public const string Error = "adapt-t:_Error";
        public const string NotReady = "adapt-t:_NotReady";
    }
    #endregion

    #region Enums
    /// <summary>
    /// Members start at 1, so an unset value, default(ActionCategory), is 0 and matches no named
    /// member and no constant.
    /// </summary>
    public enum ActionCategory
    {
        [EnumMember(Value = ActionablityConstants.OneC)]
        AdaptT_Actionability1C = 1,
        [EnumMember(Value = ActionablityConstants.OneS)]
        AdaptT_Actionability1S = 2,
        [EnumMember(Value = ActionablityConstants.Two)]
        AdaptT_Actionability2 = 3,
        [EnumMember(Value = ActionablityConstants.Three)]
        AdaptT_Actionability3 = 4,
        [EnumMember(Value = ActionablityConstants.D)]
        AdaptT_ActionabilityD = 5
    }

    /// <summary>
    /// Mirrors AggregatesAsConstants one to one, numbered 1 to 5.
    /// </summary>
    public enum AggregatesAsEnum
    {
        [EnumMember(Value = AggregatesAsConstants.StandardDeviation)]
        AdaptT_StandardDeviation = 1,
        [EnumMember(Value = AggregatesAsConstants.Max)]
        AdaptT_Max = 2,
        [EnumMember(Value = AggregatesAsConstants.Min)]
        AdaptT_Min = 3,
        [EnumMember(Value = AggregatesAsConstants.Mean)]
        AdaptT_Mean = 4,
        [EnumMember(Value = AggregatesAsConstants.Count)]
        AdaptT_Count = 5
    }

    /// <summary>
    /// Numbered 1 to 5 in the same order as SeverityConstants, so 0 is likewise unnamed.
    /// </summary>
    public enum Severity
    {
        [EnumMember(Value = SeverityConstants.Info)]
        AdaptT_Info = 1,
        [EnumMember(Value = SeverityConstants.Warning)]
        AdaptT_Warning = 2,
        [EnumMember(Value = SeverityConstants.Error)]
        AdaptT_Error = 3,
        [EnumMember(Value = SeverityConstants.Clear)]
        AdaptT_Clear = 4,
        [EnumMember(Value = SeverityConstants.Fatal)]
        AdaptT_Fatal = 5
    }

    /// <summary>
    /// Member names are lower-case, but the serialized text comes from EnumMember; for example,
    /// ready becomes "adapt-t:_Ready" with EnumMember-aware serializers.
    /// </summary>
    public enum ToState
    {
        [EnumMember(Value = ToStateConstants.On)]
        on = 1,
        [EnumMember(Value = ToStateConstants.Off)]
        off = 2,
        [EnumMember(Value = ToStateConstants.Ready)]
        ready = 3,
        [EnumMember(Value = ToStateConstants.Running)]
        running = 4,
        [EnumMember(Value = ToStateConstants.Error)]
        error = 5,
        [EnumMember(Value = ToStateConstants.NotReady)]
        notready = 6

    }


    #endregion
}
