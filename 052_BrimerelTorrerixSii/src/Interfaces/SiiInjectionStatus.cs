namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// An enumeration of injection states.
    /// </summary>
    public enum SiiInjectionStatus
    {
        /// <summary>
        /// Implicit values run from 0 to 8, and Idle is the default. Finished and Interrupted are
        /// both final. Interrupted additionally means the injection ended in error.
        /// </summary>
        Idle,           // Injection has been added to the collection, but no cached xml has been loaded
        Preparing,	    // Validation of Method and Vial was started, no results are available yet
        Started,  	    // Valid, i. e. Method execution and surounding injections (STAT) were started. This state remains until Inject Finished signal
        Ready,		    // Inject Stage has been finished, this injection is done and just waiting for Run sginal to be finished
        InjectStagePaused,         // Paused during inject stage
        Injecting,	    // Inject Finished signal has been received; Multiple STAT injections might end in one of ran, otherwise next state is Run
        Running,	    // Run Finished signal was received (and another might follow)
        Finished, 	    // no more RFD signals expected, but injection could still be in error state
        Interrupted	    // no more RFD signals expected, but injection is in error state
    }
}
