using System;
using System.Xml;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// InitializeInjectionCollection must be called first. Validate, StartInjection and the Smart X
    /// calls should be judged by IsValid and Items of the returned result.
    /// </summary>
    public interface ISiiInjectionControl
    {
        /// <summary>
        /// Initialises the injection collection and the emergency instrument method. 
        /// Calling this method is mandatory before anything else can be done to the API, including adding methods or injections!
        /// </summary>
        void InitializeInjectionCollection(XmlReader emergencyInstrumentMethodReader);

        /// <summary>
        /// Synchronizes cached sequence data between the instrument and the client software.
        /// Call immediately before injecting for Smart X runs only, for time-based sequences call it after importing sequence, 
        /// and after any odifications to keep the client and instrument in sync
        /// </summary>
        void FinalizeInjectionCollection();

        /// <summary>
        /// Gets the current injections in the queue.
        /// </summary>
        ISiiInjectionCollection Injections { get; }

        /// <summary>
        /// Gets the injection collection state.
        /// </summary>
        InjectionCollectionState InjectionsState { get; }

        /// <summary>
        /// Creates an injection
        /// </summary>
        ISiiInjection CreateInjection(ValueUnitPair volume, string position, SiiInjectionType type, string methodName, object tag);

        /// <summary> Adds method.</summary>
        /// <param name = "methodReader"> The from reader.</param>
        /// <param name = "proposedMethodName"> The method name.</param>
        string AddAndCacheMethod(XmlReader methodReader, string proposedMethodName);

        /// <summary>Replaces cached method. If cachemethod does not already exist no caching happens.</summary>
        /// <param name="methodReader">The from reader.</param>
        /// <param name="methodName">The method name.</param>
        void ReplaceAndCacheMethod(XmlReader methodReader, string methodName);

        /// <summary>
        /// Starts a dry-run ready check to check whether all injections would start successfully 
        /// if they were injected from the current position.
        /// Used when injecting a full sequence/STAT injection.
        /// </summary>      
        /// <exception cref="System.Exception">Throws an exception if the check is already running.</exception>      
        ISiiValidationResult Validate();

        /// <summary>Starts an injection.  The first injection is injected immediately if the vial and at the injection position and the instrument is ready.
        /// All others after that first one get started when the next vial get set to the injection position.  This is because if no mPos can be sent that does not
        /// move the instrument into the injection position then the user would need to insert a different vial each time.  This would be a real pain.</summary>
        /// <param name="holdInject">
        /// Indicates whether the inject program should be started automatically.  When false the inject program will not start
        /// automatically.  You need to call ContinueWithInjectStage for the program to start.  If false it will only start
        /// one injection.</param>
        ISiiValidationResult StartInjection(bool holdInject);

        /// <summary>
        /// Each Smart X call returns a validation result. InjectionsStatusChanged reports the
        /// matching Running and Finished collection states.
        /// </summary>
        ISiiValidationResult ExecuteSmartStartup(string methodNamne);

        ISiiValidationResult ExecuteSmartStandby();

        ISiiValidationResult ExecuteSmartShutdown();
       

        /// <summary>
        /// Continues a running injection that was started to hold inject at the inject stage.
        /// </summary>
        void ContinueWithInjectStage();

        /// <summary>
        /// Aborts the current sample run, incs sequence and methods scripts that are currently running.  
        /// Sends a maintenance to the instrument to facilitate a smooth transition to the next job that will be started by the client.
        /// </summary>
        void Abort();

        /// <summary>
        /// Get the INotifyDiagnostic interface. Only diagnostic channels can use the diagnostic operation controls. 
        /// </summary>
        ISiiDiagnostic Diagnostic { get; }

        #region Events

        /// <summary>
        /// Reports the status of one injection. This is separate from InjectionsStatusChanged,
        /// which reports the state of the whole collection.
        /// </summary>
        event InjectionStatusChangedHandler InjectionStatusChanged;

        /// <summary>
        /// Each raise delivers one package per key.
        /// </summary>
        event Signal2DReceivedHandler Signal2DReceived;

        /// <summary>
        /// Each raise delivers a list of spectra per key, not a single package.
        /// </summary>
        event Signal3DReceivedHandler Signal3DReceived;

        /// <summary>
        /// Carries InjectionCollectionState values, including the Smart X and diagnostic states.
        /// </summary>
        event InjectionCollectionStateHandler InjectionsStatusChanged;

        #endregion
    }
}
