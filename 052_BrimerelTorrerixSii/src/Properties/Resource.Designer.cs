//------------------------------------------------------------------------------
// Strongly typed access to the Torrerix SII messages in Resource.resx.
//------------------------------------------------------------------------------

namespace Brimerel.Torrerix.Sii.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resource
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("Brimerel.Torrerix.Sii.Properties.Resource", typeof(Resource).Assembly);
                }
                return s_ResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to A method can only be added after InitializeInjectionCollection and before FinalizeInjectionCollection.
        /// </summary>
        internal static string ERR_AddMethodWrongState => ResourceManager.GetString("ERR_AddMethodWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Another sequence is running on the instrument. The injections cannot be started.
        /// </summary>
        internal static string ERR_AnotherSequenceIsRunning => ResourceManager.GetString("ERR_AnotherSequenceIsRunning", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Another tunnel is already registered for {0}.
        /// </summary>
        internal static string ERR_AnotherTunnelRegistered => ResourceManager.GetString("ERR_AnotherTunnelRegistered", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The Torrerix SII configuration file Brimerel.Torrerix.Sii.config was not found in the Torrerix bin folder.
        /// </summary>
        internal static string ERR_CmBinPathNotFound => ResourceManager.GetString("ERR_CmBinPathNotFound", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to the instrument {0} on {1}: {2}
        /// </summary>
        internal static string ERR_ConnectToInstrumentFailed => ResourceManager.GetString("ERR_ConnectToInstrumentFailed", Culture);

        /// <summary>
        ///   Looks up a localized string similar to An injection can only be created after InitializeInjectionCollection and before FinalizeInjectionCollection.
        /// </summary>
        internal static string ERR_CreateInjectionWrongState => ResourceManager.GetString("ERR_CreateInjectionWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument method is empty or could not be read.
        /// </summary>
        internal static string ERR_EmptyMethod => ResourceManager.GetString("ERR_EmptyMethod", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The exception could not be serialized for the tunnel response: {0}
        /// </summary>
        internal static string ERR_ExceptionNotSerializable => ResourceManager.GetString("ERR_ExceptionNotSerializable", Culture);

        /// <summary>
        ///   Looks up a localized string similar to FinalizeInjectionCollection is only allowed while the injection collection is created, running or interrupted.
        /// </summary>
        internal static string ERR_FinalizeWrongState => ResourceManager.GetString("ERR_FinalizeWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The parameter {0} does not accept the value {1}.
        /// </summary>
        internal static string ERR_IncompatibleParameterType => ResourceManager.GetString("ERR_IncompatibleParameterType", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Injections can only be inserted in front of injections that have not started yet.
        /// </summary>
        internal static string ERR_IndexOutOfRange => ResourceManager.GetString("ERR_IndexOutOfRange", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The logging of the Torrerix SII could not be initialized: {0}
        /// </summary>
        internal static string ERR_InitializingLogger => ResourceManager.GetString("ERR_InitializingLogger", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The injection {0} has already been added to an injection collection.
        /// </summary>
        internal static string ERR_InjectionAlreadyPresent => ResourceManager.GetString("ERR_InjectionAlreadyPresent", Culture);

        /// <summary>
        ///   Looks up a localized string similar to injection
        /// </summary>
        internal static string ERR_InjectionIsNull => ResourceManager.GetString("ERR_InjectionIsNull", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument controller does not respond: the current injection is still running.
        /// </summary>
        internal static string ERR_InstrumentControllerDown => ResourceManager.GetString("ERR_InstrumentControllerDown", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument {0} is not available.
        /// </summary>
        internal static string ERR_InstrumentNotAvailable => ResourceManager.GetString("ERR_InstrumentNotAvailable", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument {0} was not found on the instrument server {1}.
        /// </summary>
        internal static string ERR_InstrumentNotFound => ResourceManager.GetString("ERR_InstrumentNotFound", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The injection collection contains an interrupted injection and cannot be synchronized.
        /// </summary>
        internal static string ERR_InterruptedInjectionCollection => ResourceManager.GetString("ERR_InterruptedInjectionCollection", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument URI {0} of the tunnelled message is not valid.
        /// </summary>
        internal static string ERR_InvalidInstrumentUri => ResourceManager.GetString("ERR_InvalidInstrumentUri", Culture);

        /// <summary>
        ///   Looks up a localized string similar to No instrument server method matches the message {0}.
        /// </summary>
        internal static string ERR_MethodCannotBeFound => ResourceManager.GetString("ERR_MethodCannotBeFound", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument method {0} has not been added to the method cache.
        /// </summary>
        internal static string ERR_MethodNotFound => ResourceManager.GetString("ERR_MethodNotFound", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The tunnelled message is missing.
        /// </summary>
        internal static string ERR_MissingMessage => ResourceManager.GetString("ERR_MissingMessage", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The SII tunnel is missing.
        /// </summary>
        internal static string ERR_MissingSIITunnel => ResourceManager.GetString("ERR_MissingSIITunnel", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The previous injection collection was not finalized. Call FinalizeInjectionCollection before InitializeInjectionCollection.
        /// </summary>
        internal static string ERR_MissingSampleFinalize => ResourceManager.GetString("ERR_MissingSampleFinalize", Culture);

        /// <summary>
        ///   Looks up a localized string similar to There is no injection left to start.
        /// </summary>
        internal static string ERR_NoInjectionLeft => ResourceManager.GetString("ERR_NoInjectionLeft", Culture);

        /// <summary>
        ///   Looks up a localized string similar to No instrument is connected.
        /// </summary>
        internal static string ERR_NoInstrumentConnected => ResourceManager.GetString("ERR_NoInstrumentConnected", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Not all injections are done. Wait until the last injection has finished or call Abort.
        /// </summary>
        internal static string ERR_NotAllInjectionsDone => ResourceManager.GetString("ERR_NotAllInjectionsDone", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Only an injection that has not started yet can be replaced.
        /// </summary>
        internal static string ERR_NotIdle => ResourceManager.GetString("ERR_NotIdle", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument URI does not name an instrument.
        /// </summary>
        internal static string ERR_ParameterInstrumentName => ResourceManager.GetString("ERR_ParameterInstrumentName", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The injection collection is read-only: initialize it first, or wait until the current injection has finished.
        /// </summary>
        internal static string ERR_ReadOnlyException => ResourceManager.GetString("ERR_ReadOnlyException", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Only injections that are idle, finished or interrupted can be removed.
        /// </summary>
        internal static string ERR_RemoveInjectionsWrongState => ResourceManager.GetString("ERR_RemoveInjectionsWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to A method can only be replaced after InitializeInjectionCollection, while no injection is running.
        /// </summary>
        internal static string ERR_ReplaceMethodWrongState => ResourceManager.GetString("ERR_ReplaceMethodWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to An injection can only be started after InitializeInjectionCollection, when the previous injection has finished.
        /// </summary>
        internal static string ERR_StartInjectionWrongState => ResourceManager.GetString("ERR_StartInjectionWrongState", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Smart Shutdown can only be started while no injection collection is initialized.
        /// </summary>
        internal static string ERR_StartSmartShutdown => ResourceManager.GetString("ERR_StartSmartShutdown", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Smart Standby can only be started while no injection collection is initialized.
        /// </summary>
        internal static string ERR_StartSmartStandby => ResourceManager.GetString("ERR_StartSmartStandby", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Smart Startup can only be started after InitializeInjectionCollection, before any injection has run.
        /// </summary>
        internal static string ERR_StartSmartStartup => ResourceManager.GetString("ERR_StartSmartStartup", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Closing the tunnel {0} failed.{1}{2}
        /// </summary>
        internal static string ERR_TunnelClose => ResourceManager.GetString("ERR_TunnelClose", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument server method {0} failed.
        /// </summary>
        internal static string ERR_TunnelMethodInvocationException => ResourceManager.GetString("ERR_TunnelMethodInvocationException", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The instrument server has no method {0} with these parameters.
        /// </summary>
        internal static string ERR_TunnelMethodSignatureError => ResourceManager.GetString("ERR_TunnelMethodSignatureError", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Opening the tunnel {0} failed.{1}{2}
        /// </summary>
        internal static string ERR_TunnelOpen => ResourceManager.GetString("ERR_TunnelOpen", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Sending through the tunnel {0} failed.{1}{2}
        /// </summary>
        internal static string ERR_TunnelSendReceive => ResourceManager.GetString("ERR_TunnelSendReceive", Culture);

        /// <summary>
        ///   Looks up a localized string similar to The tunnelled request timed out.
        /// </summary>
        internal static string ERR_TunnelTimedOut => ResourceManager.GetString("ERR_TunnelTimedOut", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Unexpected error in the tunnel {0}:{1}{2}
        /// </summary>
        internal static string ERR_TunnelUnexpectedException => ResourceManager.GetString("ERR_TunnelUnexpectedException", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Unexpected response in the tunnel {0}:{1}{2}
        /// </summary>
        internal static string ERR_TunnelUnexpectedResponse => ResourceManager.GetString("ERR_TunnelUnexpectedResponse", Culture);

        /// <summary>
        ///   Looks up a localized string similar to ContinueWithInjectStage is only allowed while the current injection waits at the inject stage.
        /// </summary>
        internal static string ERR_WrongStateContineWithInjectStage => ResourceManager.GetString("ERR_WrongStateContineWithInjectStage", Culture);
    }
}
