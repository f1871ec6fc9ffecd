namespace BrimerelFisher.Foundation.Acquisition
{
    using System;

    /// <summary>
    /// RunStateInfo class provides all the state related information needed for the client application,
    /// to take an appropriate action to update the UI.
    /// </summary>
    [Serializable]
    public class RunStateInfo : RunInfo
    {
        /// <summary>
        /// Initializes a new instance of the RunStateinfo class
        /// </summary>
        /// <param name="runState">The run state</param>
        /// <param name="runStateAlias">Alias of the run state</param>
        public RunStateInfo(RunState runState, string runStateAlias)
        {
            this.RunState = runState;
            this.RunStateAlias = runStateAlias;
        }

        /// <summary>
        /// Initializes a new instance of the RunStateinfo class
        /// </summary>
        /// <param name="runState">The run state</param>
        /// <param name="runStateAlias">Alias of the run state</param>
        /// <param name="sequenceId">local sequence id</param>
        /// <param name="sampleId">local sample id</param>
        public RunStateInfo(RunState runState, string runStateAlias, Guid sequenceId, Guid sampleId)
            : base(sequenceId, sampleId)
        {
            this.RunState = runState;
            this.RunStateAlias = runStateAlias;
        }

        /// <summary>
        /// Factory method RunStateInfo.
        /// </summary>
        /// <param name="serializedWcfDataContract">The serialized data contract.</param>
        /// <returns>Constructed RunStateInfo.</returns>
        public static RunStateInfo Create(string serializedWcfDataContract)
        {
            if (string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return null;
            }

            var dataContract = DataContractSerializationHelper.FromXml<DataContractRunStateInfo>(serializedWcfDataContract);

            return new RunStateInfo(dataContract.RunState, dataContract.RunStateAlias, dataContract.SequenceId, dataContract.SampleId);
        }

        /// <summary>
        /// Gets the serialized string of RunStateinfo.
        /// </summary>
        public string SerializedWcfDataContract
        {
            get
            {
                var dataContract = new DataContractRunStateInfo
                                    {
                                        RunState = this.RunState,
                                        RunStateAlias = this.RunStateAlias,
                                        SequenceId = this.SequenceId,
                                        SampleId = this.SampleId
                                    };

                return DataContractSerializationHelper.ToXml(dataContract);
            }
        }

        /// <summary>
        /// Gets the run state
        /// </summary>
        public RunState RunState
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the alias of the run state
        /// </summary>
        public string RunStateAlias
        {
            get;
            private set;
        }
    }
}
