/*
 * Converts an acquisition sequence between the AcquisitionSequence model and an XML string built
 * from data contract classes, and wraps those contracts in VIExtensionMessage envelopes. The
 * SerializedWcfDataContract getter flattens the sequence, its AcquisitionParameters and each
 * AcquisitionSample into a DataContractAcquisitionSequence with nested contracts, then serializes
 * it with DataContractSerializationHelper.ToXml. The static Create(string) runs the reverse path
 * through FromXml and rebuilds the model objects. Each contract class has its own message type
 * Guid, and its Create(VIExtensionMessage) returns null unless the message carries that Guid. The
 * contracts recreate missing lists in OnDeserialized, because the data contract serializer does
 * not run their constructors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Brimerel.Interfaces.AcquisitionService_V1;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Utilities;
namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// This class defines an acquisiton sequence
	/// </summary>
	[Serializable]
	public sealed class AcquisitionSequence : ICloneable
	{
		#region Constructors

		/// <summary>
		/// Starts the sequence with a new, empty sample collection and, through the chained
		/// constructors, BracketType.Unspecified.
		/// </summary>
		public AcquisitionSequence(string sequenceName, AcquisitionParameters acquisitionParameters)
			: this(sequenceName, new AcquisitionSampleCollection(), acquisitionParameters)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AcquisitionSequence"/> class.
		/// </summary>
		/// <param name="acquisitionSample">Acquisition sample.</param>
		/// <param name="sequenceName">Name.</param>
		/// <param name="acquisitionParameters">Acquisition parameters.</param>
		public AcquisitionSequence(string sequenceName, AcquisitionSample acquisitionSample,
			AcquisitionParameters acquisitionParameters)
			: this(sequenceName, new AcquisitionSampleCollection(), acquisitionParameters)
		{
			// The chained constructor has already stored the new empty collection, so this sample
			// becomes its only entry.
			this.AcquisitionSamples.Add(acquisitionSample);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AcquisitionSequence"/> class.
		/// </summary>
		/// <param name="sequenceName">Name.</param>
		/// <param name="acquisitionSamples">Acquisition samples.</param>
		/// <param name="acquisitionParameters">Acquisition parameters.</param>
		public AcquisitionSequence(string sequenceName, AcquisitionSampleCollection acquisitionSamples,
			AcquisitionParameters acquisitionParameters)
			: this(sequenceName, acquisitionSamples, acquisitionParameters, BracketType.Unspecified)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AcquisitionSequence"/> class.
		/// </summary>
		/// <param name="sequenceName">Name.</param>
		/// <param name="acquisitionSamples">Acquisition samples.</param>
		/// <param name="acquisitionParameters">Acquisition parameters.</param>
		/// <param name="bracketType">Bracket Type.</param>
		public AcquisitionSequence(string sequenceName, AcquisitionSampleCollection acquisitionSamples,
			 AcquisitionParameters acquisitionParameters, BracketType bracketType)
		{
			// Every construction gets a fresh Guid. Create(string) overwrites it in its object
			// initializer, so a rebuilt sequence keeps the identity it was sent with.
			Id = Guid.NewGuid();

			Validation.CheckNull(acquisitionSamples);
            AcquisitionSamples = acquisitionSamples;

			Validation.CheckNull(acquisitionParameters);
			this.AcquisitionParameters = acquisitionParameters;

			// Name and BracketType are assigned through their setters rather than the backing
			// fields, so the constructor applies the same CheckNull and CheckEnum calls as any
			// later assignment.
			Name = sequenceName;
			BracketType = bracketType;
		}

		/// <summary>
		/// Rebuilds a sequence from the XML that SerializedWcfDataContract produces. A null or
		/// empty string returns null rather than throwing. Parameters are copied only when the
		/// contract has them, and samples only when its list has entries. The name, samples,
		/// parameters and bracket type pass through the main constructor, so its checks apply to
		/// deserialized data too.
		/// </summary>
		public static AcquisitionSequence Create(string serializedWcfDataContract)
		{
			if (string.IsNullOrEmpty(serializedWcfDataContract))
			{
				return null;
			}

			// The OnDeserialized hooks on each contract replace missing lists with empty ones, so
			// UserLabels, DeviceNames and UserText can be counted below without null checks.
			var dataContractAcquisitionSequence =
				DataContractSerializationHelper.FromXml<DataContractAcquisitionSequence>(serializedWcfDataContract);

			// Stays null when the contract has no parameters, and that null is handed to the
			// constructor as it is.
			AcquisitionParameters acquisitionParameters = null;

			if (dataContractAcquisitionSequence.AcquisitionParameters != null)
			{
				// Device names and user labels are copied into new arrays, so the rebuilt
				// parameters do not share lists with the contract. Both program contracts are read
				// without a null check, so the XML must carry PreAcquisitionProgram and
				// PostAcquisitionProgram.
				acquisitionParameters = new AcquisitionParameters(
					dataContractAcquisitionSequence.AcquisitionParameters.UserName,
					dataContractAcquisitionSequence.AcquisitionParameters.ShouldStartWhenReady,
					dataContractAcquisitionSequence.AcquisitionParameters.PostRunMode,
					dataContractAcquisitionSequence.AcquisitionParameters.DeviceNames.ToArray())
				{
					BarcodeErrorAction = dataContractAcquisitionSequence.AcquisitionParameters.BarcodeErrorAction,
					 FinalDestinationFolder = dataContractAcquisitionSequence.AcquisitionParameters.FinalDestinationFolder,
					OriginalSequenceFileName = dataContractAcquisitionSequence.AcquisitionParameters.OriginalSequenceFileName,
					PostAcquisitionProgram = new Program(
						dataContractAcquisitionSequence.AcquisitionParameters.PostAcquisitionProgram.CommandLine,
						dataContractAcquisitionSequence.AcquisitionParameters.PostAcquisitionProgram.RunSynchronously),
					PreAcquisitionProgram = new Program(
						dataContractAcquisitionSequence.AcquisitionParameters.PreAcquisitionProgram.CommandLine,
						dataContractAcquisitionSequence.AcquisitionParameters.PreAcquisitionProgram.RunSynchronously),
					StartDeviceIndex = dataContractAcquisitionSequence.AcquisitionParameters.StartDeviceIndex,
					TrayName = dataContractAcquisitionSequence.AcquisitionParameters.TrayName,
					WorkingSequenceFileName = dataContractAcquisitionSequence.AcquisitionParameters.WorkingSequenceFileName,
					UserLabels = dataContractAcquisitionSequence.AcquisitionParameters.UserLabels.ToArray()
				};
				// Writes labels by index, at most the first 20. With 25 incoming labels, this loop
				// writes indices 0 to 19 and stops at index 20.
				for (int i = 0; i < dataContractAcquisitionSequence.AcquisitionParameters.UserLabels.Count; i++)
				{
					if (i >= 20 /* Maximum number of user labels.[BusinessLayerConstants.MaxNumOfUserLabels] */)
					{
						break;
					}
					acquisitionParameters.UserLabels[i] = dataContractAcquisitionSequence.AcquisitionParameters.UserLabels[i];
				}
			}

			// Created even when the contract has no samples, so the sequence always gets a
			// non-null collection, possibly empty.
			var acquisitionSampleCollection = new AcquisitionSampleCollection();

			if (dataContractAcquisitionSequence.AcquisitionSamples != null &&
				dataContractAcquisitionSequence.AcquisitionSamples.Count > 0)
			{
				foreach (var dataContractAcquisitionSample in dataContractAcquisitionSequence.AcquisitionSamples)
				{
					// Only the fields listed here are restored. Other sample fields that the
					// getter sends, such as Barcode, Comment, DilutionFactor, RawFileNameFull and
					// HasError, are not read back.
					var acquisitionSample = new AcquisitionSample
					{
					    Id = dataContractAcquisitionSample.Id,
						InjectionVolume = dataContractAcquisitionSample.InjectionVolume,
						InstrumentMethodFileName = dataContractAcquisitionSample.InstrumentMethodFileName,
						IsShutDownMethod = dataContractAcquisitionSample.IsShutDownMethod,
						IsStartUpMethod = dataContractAcquisitionSample.IsStartUpMethod,
						IstdAmount = dataContractAcquisitionSample.IstdAmount,
						Level = dataContractAcquisitionSample.Level,
						Path = dataContractAcquisitionSample.Path,
						ProcessingMethodFileName = dataContractAcquisitionSample.ProcessingMethodFileName,
						RawFileName = dataContractAcquisitionSample.RawFileName,
						Revision = dataContractAcquisitionSample.Revision,
						SampleId = dataContractAcquisitionSample.SampleId,
						SampleName = dataContractAcquisitionSample.SampleName,
						SampleType = dataContractAcquisitionSample.SampleType,
						SampleVolume = dataContractAcquisitionSample.SampleVolume,
						SampleWeight = dataContractAcquisitionSample.SampleWeight,
						Status = dataContractAcquisitionSample.Status,
						Vial = dataContractAcquisitionSample.Vial,
					};
					// Uses the same cap of 20 as the labels. Each text lands at the same index in
					// the sample's UserText, and texts at index 20 and above are ignored.
					for (int i = 0; i < dataContractAcquisitionSample.UserText.Count; i++)
					{
						if (i >= 20 /* Maximum number of user texts.[BusinessLayerConstants.MaxNumOfSampleCustomFields] */)
						{
							break;
						}
						acquisitionSample.UserText[i] = dataContractAcquisitionSample.UserText[i];
					}
					// Samples are added in contract order, so their order in the sequence survives
					// the round trip.
					acquisitionSampleCollection.Add(acquisitionSample);
				}
			}

			// The object initializer runs after the constructor, so Id replaces the Guid made
			// there. IsEmpty is taken from the contract and is not recomputed from the sample
			// count.
			return new AcquisitionSequence(dataContractAcquisitionSequence.Name,
				acquisitionSampleCollection, acquisitionParameters, dataContractAcquisitionSequence.BracketType)
			{
				ApplicationName = dataContractAcquisitionSequence.ApplicationName,
				Id = dataContractAcquisitionSequence.Id,
				IsEmpty = dataContractAcquisitionSequence.IsEmpty
			};
		}



		/// <summary>
		/// Builds the XML form of the whole sequence on every read. Nothing is cached, so each call
		/// walks all samples and creates new contract objects. Parameters are sent only when
		/// present. The derived flags HasError, HasPreAcquisitionProgram and
		/// HasPostAcquisitionProgram are evaluated at the moment of the call.
		/// </summary>
		public string SerializedWcfDataContract
		{
			get
			{
				DataContractAcquisitionParameters dataContractAcquisitionParameters = null;
				if (AcquisitionParameters != null)
				{
					// The parameterless contract constructor runs first. It leaves DeviceNames
					// empty and pre-fills UserLabels with 20 empty strings, and the initializer
					// then sets the scalar fields. Both programs are dereferenced, so the
					// parameters must hold non-null programs here.
					dataContractAcquisitionParameters = new DataContractAcquisitionParameters
					{
						BarcodeErrorAction = AcquisitionParameters.BarcodeErrorAction,
						FinalDestinationFolder = AcquisitionParameters.FinalDestinationFolder,
						HasFinalDestinationFolder = AcquisitionParameters.HasFinalDestinationFolder,
						OriginalSequenceFileName = AcquisitionParameters.OriginalSequenceFileName,
						PostAcquisitionProgram = new DataContractAcquisitionProgram(
							AcquisitionParameters.PostAcquisitionProgram.CommandLine,
							AcquisitionParameters.PostAcquisitionProgram.RunSynchronously),
						PostRunMode = AcquisitionParameters.PostRunMode,
						PreAcquisitionProgram = new DataContractAcquisitionProgram(
							AcquisitionParameters.PreAcquisitionProgram.CommandLine,
							AcquisitionParameters.PreAcquisitionProgram.RunSynchronously),
						ShouldStartWhenReady = AcquisitionParameters.ShouldStartWhenReady,
						StartDeviceName = AcquisitionParameters.StartDeviceName,
						StartDeviceIndex = AcquisitionParameters.StartDeviceIndex,
						TrayName = AcquisitionParameters.TrayName,
						UserName = AcquisitionParameters.UserName,
						WorkingSequenceFileName = AcquisitionParameters.WorkingSequenceFileName,
					};
					// Null or empty device names are dropped, so positions can shift: names A,
					// empty, B are sent as A, B.
					foreach (string deviceName in AcquisitionParameters.DeviceNames)
					{
						if (!string.IsNullOrEmpty(deviceName))
						{
							dataContractAcquisitionParameters.DeviceNames.Add(deviceName);
						}
					}
					// Removes the 20 blank labels added by the contract constructor. Without this,
					// three real labels would be sent as a list of 23, with the real ones at the
					// end.
					dataContractAcquisitionParameters.UserLabels.Clear();
					foreach (var userLabel in AcquisitionParameters.UserLabels)
					{
						// Unlike device names, labels keep their positions, because a null label
						// is sent as an empty string rather than dropped.
						dataContractAcquisitionParameters.UserLabels.Add(!string.IsNullOrEmpty(userLabel) ? userLabel : string.Empty);
					}
				}

				// Stays an empty list rather than null when the sequence has no samples, so the
				// contract always carries a sample list.
				var dataContractAcquisitionSamples = new List<DataContractAcquisitionSample>();
				if (AcquisitionSamples != null && AcquisitionSamples.Count > 0)
				{
					foreach (var acquisitionSample in AcquisitionSamples)
					{
						// The contract constructor has already set UserText to an empty list, and
						// the loop below appends to it in order.
						var dataContractAcquisitionSample = new DataContractAcquisitionSample
						{
							Barcode = acquisitionSample.Barcode,
							BarcodeStatus = acquisitionSample.BarcodeStatus,
							CalibrationFileName = acquisitionSample.CalibrationFileName,
							Comment = acquisitionSample.Comment,
							RequiresRun = acquisitionSample.RequiresRun,
							RequiresInjection = acquisitionSample.RequiresInjection,
							RequiresAcquisition = acquisitionSample.RequiresAcquisition,
							Status = acquisitionSample.Status,
							HasError = acquisitionSample.HasError,
							DilutionFactor = acquisitionSample.DilutionFactor,
							Id = acquisitionSample.Id,
							InjectionVolume = acquisitionSample.InjectionVolume,
							InstrumentMethodFileName = acquisitionSample.InstrumentMethodFileName,
							IsShutDownMethod = acquisitionSample.IsShutDownMethod,
							IsStartUpMethod = acquisitionSample.IsStartUpMethod,
							IstdAmount = acquisitionSample.IstdAmount,
							Level = acquisitionSample.Level,
							Path = acquisitionSample.Path,
							ProcessingMethodFileName = acquisitionSample.ProcessingMethodFileName,
							RawFileName = acquisitionSample.RawFileName,
							RawFileNameFull = acquisitionSample.RawFileNameFull,
							Revision = acquisitionSample.Revision,
							SampleId = acquisitionSample.SampleId,
							SampleName = acquisitionSample.SampleName,
							SampleType = acquisitionSample.SampleType,
							SampleVolume = acquisitionSample.SampleVolume,
							SampleWeight = acquisitionSample.SampleWeight,
							Vial = acquisitionSample.Vial
						};

						// Null or empty texts are sent as empty strings rather than dropped, so
						// every text keeps its position.
						foreach(var text in acquisitionSample.UserText)
						{
							dataContractAcquisitionSample.UserText.Add(!string.IsNullOrEmpty(text) ? text : string.Empty);
						}
						dataContractAcquisitionSamples.Add(dataContractAcquisitionSample);
					}
				}

				// Create(string) does not read HasError or the two program flags back, because the
				// rebuilt sequence derives them again from its samples and parameters.
				var dataContractAcquisitionSequence = new DataContractAcquisitionSequence
				{
					AcquisitionParameters = dataContractAcquisitionParameters,
					AcquisitionSamples = dataContractAcquisitionSamples,
					ApplicationName = ApplicationName,
					BracketType = BracketType,
					HasError = HasError,
					HasPreAcquisitionProgram = HasPreAcquisitionProgram,
					HasPostAcquisitionProgram = HasPostAcquisitionProgram,
					Id = Id,
					IsEmpty = IsEmpty,
					Name = Name
				};

				// Returns the string form of the contract graph, in the format that Create(string)
				// accepts.
				return DataContractSerializationHelper.ToXml(dataContractAcquisitionSequence);
			}
		}

		/// <summary>
		/// If it is true, this acquisition sequence has no samples in sample collection.
		/// </summary>
		public bool IsEmpty { get; set; }

		/// <summary>
		/// Gets the Id associated with instance of the AcquisitionSequence.
		/// </summary>
		public Guid Id { get; private set; }

		/// <summary>
		/// Gets/sets the name of the acquisition sequence.
		/// </summary>
		public string Name
		{
			get
			{
				return _sequenceName;
			}
			set
			{
				Validation.CheckNull(value);
				_sequenceName = value;
			}
		}

		/// <summary>
		/// Application name of the file (acquired/reprocessed and other things)
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// Gets/sets the bracket type.
		/// </summary>
        public BracketType BracketType
		{
			get
			{
				return _bracketType;
			}
			set
			{
				Validation.CheckEnum(value, typeof(BracketType));
				_bracketType = value;
			}
		}

		/// <summary>
		/// Acquisition sample collection
		/// </summary>
		public AcquisitionSampleCollection AcquisitionSamples { get; private set; }

		/// <summary>
		/// Acquisition parameters
		/// </summary>
		public AcquisitionParameters AcquisitionParameters { get; private set; }

		/// <summary>
		/// If it is true, this sequence has error.
		/// </summary>
		public bool HasError
		{
			get
			{
				// Returns true at the first sample with an error and false for an empty
				// collection. The value is recomputed on every read and never stored.
				foreach (var acqSample in AcquisitionSamples)
				{
					if (acqSample.HasError)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// If it is true, this sequence has pre-run program. 
		/// </summary>
		public bool HasPreAcquisitionProgram 
		{ 
			get 
			{
                // Both program flags read AcquisitionParameters directly, so they need a sequence
                // that has parameters.
                return HasProgram(AcquisitionParameters.PreAcquisitionProgram);
			} 
		}

		/// <summary>
		/// If it is true, this sequence has post-run program. 
		/// </summary>
		public bool HasPostAcquisitionProgram 
		{ 
			get 
			{
                return HasProgram(AcquisitionParameters.PostAcquisitionProgram);
			} 
		}

        private static bool HasProgram(Program program)
        {
            // A program counts only when it exists and has a non-empty command line, so Program
            // with an empty command line gives false.
            return program != null && !string.IsNullOrEmpty(program.CommandLine);
        }

		#endregion

		#region ICloneable Members

        /// <summary>
        /// Clone this sequence including all the samples and all 
		/// the parameters.
        /// </summary>
        /// <returns>Cloned AcquisitionSequence as object type.</returns>
        public object Clone()
        {
            // MemberwiseClone copies Id, Name, ApplicationName, BracketType and IsEmpty, so the
            // clone has the same Id as the original. The sample collection and parameters are then
            // replaced by their own Clone results, so the copy does not share those two objects.
            // AcquisitionParameters is dereferenced here, so it must not be null.
            var acqSeq = (AcquisitionSequence)MemberwiseClone();
            acqSeq.AcquisitionSamples = (AcquisitionSampleCollection)AcquisitionSamples.Clone();
			acqSeq.AcquisitionParameters = (AcquisitionParameters)AcquisitionParameters.Clone();
            return acqSeq;
        }

		#endregion

		#region "private members"
		#region "field"

		/// <summary>
		/// Backing fields for Name and BracketType. They are written only through those setters,
		/// apart from being copied by MemberwiseClone.
		/// </summary>
		private string _sequenceName;
		private BracketType _bracketType;

		#endregion field

		#endregion
	}

	#region DataContract

	/// <summary>
	/// Wire form of AcquisitionParameters. Its constructors always produce exactly 20 user labels.
	/// An instance created by deserialization holds whatever count was sent, because no constructor
	/// runs then.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	internal class DataContractAcquisitionParameters
	{
		#region MessageType Id

		/// <summary>
		/// Identifies messages that carry this contract. Create(VIExtensionMessage) compares a
		/// message's MessageType with it before deserializing.
		/// </summary>
		protected static Guid MessageTypeId = new Guid("566952F5-1499-4a8c-AACD-7EB747353666");

		#endregion

		#region Data Members

		[System.Runtime.Serialization.DataMember]
		public string UserName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public List<string> DeviceNames
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public int StartDeviceIndex
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string StartDeviceName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string TrayName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public DeviceOperatingMode PostRunMode
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool ShouldStartWhenReady
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public BarcodeErrorAction BarcodeErrorAction
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public List<string> UserLabels
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string OriginalSequenceFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string WorkingSequenceFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public DataContractAcquisitionProgram PreAcquisitionProgram
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public DataContractAcquisitionProgram PostAcquisitionProgram
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string FinalDestinationFolder
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool HasFinalDestinationFolder
		{
			get; set;
		}

		#endregion

		#region Message Type Id

		public static Guid MessageType { get { return MessageTypeId; } }

		#endregion

		#region Event Handlers
		/// <summary>
		/// The data contract serializer does not call constructors, so missing lists are created
		/// here. XML without UserLabels or DeviceNames still yields empty lists instead of null.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		#endregion

		#region Private Function

		/// <summary>
		/// Initialize object
		/// </summary>
		private void Initialize()
		{
			// Creates a list only where one is null, so entries already deserialized or added are
			// kept.
			if (UserLabels == null)
			{
				UserLabels = new List<string>();
			}
			if (DeviceNames == null)
			{
				DeviceNames = new List<string>();
			}
		}

		#endregion

		/// <summary>
		/// Wraps the serialized contract in an Event message stamped with this type's MessageType,
		/// which the matching Create(VIExtensionMessage) overload checks.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "AcquisitionSequenceLogic validate the parameter before calling this method")]
		public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, DataContractAcquisitionParameters viExtensionAcquisitionParameters)
		{
			// Serialize the data contract.
			return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType,
										  DataContractSerializationHelper.ToXml(viExtensionAcquisitionParameters));
		}

		/// <summary>
		/// Returns null when the message carries a different type Guid. Any exception inside the
		/// try is replaced by a plain Exception with a fixed text and no inner exception. That
		/// includes a null message and XML that fails to deserialize.
		/// </summary>
		public static DataContractAcquisitionParameters Create(VIExtensionMessage viExtensionMessage)
		{
			DataContractAcquisitionParameters dataContractAcquisitionParameters;
			try
			{
				if (MessageType != viExtensionMessage.MessageType)
				{
					return null;
				}
				dataContractAcquisitionParameters = DataContractSerializationHelper.FromXml<DataContractAcquisitionParameters>(viExtensionMessage.MessageBody);
			}
			catch (Exception)
			{
				throw new Exception("VIExtensionMessage doesn't contain VIExtensionAcquisitionParameters");
			}
			return dataContractAcquisitionParameters;
		}

		#region Constructor

		/// <summary>
		/// Initialize runs first so that UserLabels exists before the padding loop adds to it. The
		/// DeviceNames list made by Initialize is then replaced by the caller's list, which is
		/// stored as given. Both Program arguments are dereferenced, so they must be non-null.
		/// </summary>
		public DataContractAcquisitionParameters(string userName, bool startWhenReady, DeviceOperatingMode postRunMode, List<string> deviceNames, int startDeviceIndex,
			string trayName, IList<string> userLabels, Program programPreAcquisition,
			Program programPostAcquisition, string finalDestinationFolder)
		{
			Initialize();
			UserName = userName;
			DeviceNames = deviceNames;
			StartDeviceIndex = startDeviceIndex;
			TrayName = trayName;
			PostRunMode = postRunMode;
			ShouldStartWhenReady = startWhenReady;

			PreAcquisitionProgram = new DataContractAcquisitionProgram(programPreAcquisition.CommandLine, programPreAcquisition.RunSynchronously);
			PostAcquisitionProgram = new DataContractAcquisitionProgram(programPostAcquisition.CommandLine, programPostAcquisition.RunSynchronously);

			FinalDestinationFolder = finalDestinationFolder;

			// More than 20 labels are rejected before any label is added. Fewer are padded: with 3
			// labels, indices 0 to 2 take them and indices 3 to 19 become empty strings.
			if (userLabels != null && userLabels.Count > 20)
			{
				throw new ArgumentException(Properties.Resources.IncorrectNumOfUserLabelsException);
			}
			// We always want to send 20 user labels back because the number of user labels is set on new runs
			for (int i = 0; i < 20; i++)
			{
				UserLabels.Add(userLabels != null && i < userLabels.Count ? userLabels[i] : string.Empty);
			}
		}

		/// <summary>
		/// The defaults are start when ready, post-run mode On, no devices, start index 0, empty
		/// tray name, empty programs and 20 empty labels. SerializedWcfDataContract builds its
		/// contract with this constructor, which is why it clears the labels before adding its own.
		/// </summary>
		public DataContractAcquisitionParameters()
			: this (string.Empty, true, DeviceOperatingMode.On, new List<string> (), 0, string.Empty,
			new List<string>(), new Program (string.Empty, false), new Program (string.Empty, false), string.Empty)
		{
		}        
		#endregion
		
	}

	/// <summary>
	/// Wire form of a pre- or post-acquisition program, holding the command line and the
	/// RunSynchronously flag that AcquisitionSequence copies to and from Program.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	internal class DataContractAcquisitionProgram
	{
		#region MessageType Id

		protected static Guid MessageTypeId = new Guid("47362E35-C1E5-44f8-BC08-264F97BA4DD6");

		#endregion

		#region Data Members

		[System.Runtime.Serialization.DataMember]
		public string CommandLine
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool RunSynchronously
		{
			get; set;
		}

		#endregion

		#region Message Type Id

		public static Guid MessageType { get { return MessageTypeId; } }

		#endregion

		#region Constructor
		public DataContractAcquisitionProgram(string commandLine, bool runSynchronously)
		{
			CommandLine = commandLine;
			RunSynchronously = runSynchronously;
		}

		/// <summary>
		/// Leaves CommandLine null and RunSynchronously false.
		/// </summary>
		internal DataContractAcquisitionProgram()
		{
		}
		#endregion

		#region Public Static function

		/// <summary>
		/// Builds a contract from the two values and wraps its XML in an Event message. The next
		/// overload does the same for an existing contract.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "AcquisitionSequenceLogic validate the parameter before calling this method")]
		public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, string commandLine, bool runSynchronously)
		{
			var viExtensionAcquisitionProgram = new DataContractAcquisitionProgram(commandLine, runSynchronously);

			// Serialize the data contract.
			return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType,
										  DataContractSerializationHelper.ToXml(viExtensionAcquisitionProgram));
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "AcquisitionSequenceLogic validate the parameter before calling this method")]
		public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
			DataContractAcquisitionProgram viExtensionAcquisitionProgram)
		{
			// Serialize the data contract.
			return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType,
				DataContractSerializationHelper.ToXml(viExtensionAcquisitionProgram));
		}

		/// <summary>
		/// Follows the same rules as the other contracts' Create: null for a different message
		/// type, and a plain Exception with a fixed text for any failure inside the try.
		/// </summary>
		public static DataContractAcquisitionProgram Create(VIExtensionMessage viExtensionMessage)
		{
			DataContractAcquisitionProgram dataContractAcquisitionProgram;
			try
			{
				if (MessageType != viExtensionMessage.MessageType)
				{
					return null;
				}
				dataContractAcquisitionProgram = DataContractSerializationHelper.FromXml<DataContractAcquisitionProgram>(viExtensionMessage.MessageBody);
			}
			catch (Exception)
			{
				throw new Exception("VIExtensionMessage doesn't contain VIExtensionAcquisitionProgram");
			}
			return dataContractAcquisitionProgram;
		}

		#endregion

	}


	/// <summary>
	/// Wire form of one AcquisitionSample. UserText is kept non-null both after construction and
	/// after deserialization.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	internal class DataContractAcquisitionSample
	{
		#region MessageType Id

		protected static Guid MessageTypeId = new Guid("C4390663-1617-4768-84DC-D07232C32AF7");

		#endregion

		#region Data Members 

		[System.Runtime.Serialization.DataMember]
		public Guid Id
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string SampleId
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string SampleName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public SampleType SampleType
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public SampleStatus Status
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public double SampleVolume
		{
			get; set;
		}
		[System.Runtime.Serialization.DataMember]
		public double SampleWeight
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Barcode
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public BarcodeStatus BarcodeStatus
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string CalibrationFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Comment
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Vial
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public double DilutionFactor
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public double InjectionVolume
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool IsShutDownMethod
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool IsStartUpMethod
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string InstrumentMethodFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public double IstdAmount
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Level
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Path
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string ProcessingMethodFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string RawFileName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string RawFileNameFull
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public int Revision
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public List<string> UserText
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool RequiresRun
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool RequiresInjection
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool RequiresAcquisition
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool HasError
		{
			get; set;
		}

		#endregion

		#region Message Type Id

		public static Guid MessageType { get { return MessageTypeId; } }

		#endregion

		#region Constructor

		/// <summary>
		/// Makes UserText an empty list, so SerializedWcfDataContract can append to it right after
		/// construction.
		/// </summary>
		public DataContractAcquisitionSample()
		{
			Initialize();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Deserialization bypasses the constructor, so UserText is recreated here when the XML has
		/// none.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		#endregion

		#region Private Function

		/// <summary>
		/// Initialize object
		/// </summary>
		private void Initialize()
		{
			if (UserText == null)
			{
				UserText = new List<string>();
			}
		}
		#endregion

		#region Public Static Function

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "AcquisitionSequenceLogic validate the parameter before calling this method")]
		public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
			DataContractAcquisitionSample viExtensionAcquisitionSample)
		{
			// Serialize the data contract.
			return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType,
				DataContractSerializationHelper.ToXml(viExtensionAcquisitionSample));
		}

		/// <summary>
		/// Returns null on a type mismatch. Otherwise it returns the deserialized sample, whose
		/// UserText OnDeserialized has made non-null.
		/// </summary>
		public static DataContractAcquisitionSample Create(VIExtensionMessage viExtensionMessage)
		{
			DataContractAcquisitionSample dataContractAcquisitionSample;
			try
			{
				if (MessageType != viExtensionMessage.MessageType)
				{
					return null;
				}
				dataContractAcquisitionSample = DataContractSerializationHelper.FromXml<DataContractAcquisitionSample>(viExtensionMessage.MessageBody);
			}
			catch (Exception)
			{
				throw new Exception("VIExtensionMessage doesn't contain VIExtensionAcquisitionSample");
			}
			return dataContractAcquisitionSample;
		}
		#endregion

	}

	/// <summary>
	/// Top-level contract exchanged by Create(string) and SerializedWcfDataContract. It nests one
	/// parameters contract and a list of sample contracts. Here the three Has flags are plain
	/// stored values, not derived ones.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	internal class DataContractAcquisitionSequence
	{
		#region MessageType Id

		protected static Guid MessageTypeId = new Guid("F800A247-0A93-4ada-8FE6-319C20FA451E");

		#endregion

		#region Data Members 

		[System.Runtime.Serialization.DataMember]
		public Guid Id
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string Name
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public string ApplicationName
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public BracketType BracketType
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public DataContractAcquisitionParameters AcquisitionParameters
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public List<DataContractAcquisitionSample> AcquisitionSamples
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool IsEmpty
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool HasError
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool HasPreAcquisitionProgram
		{
			get; set;
		}

		[System.Runtime.Serialization.DataMember]
		public bool HasPostAcquisitionProgram
		{
			get; set;
		}


		#endregion

		#region Event Handlers
		/// <summary>
		/// Recreates AcquisitionSamples after deserialization, so Create(string) sees an empty list
		/// rather than null when the XML holds no samples.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		#endregion

		#region Private Function

		/// <summary>
		/// Initialize object
		/// </summary>
		private void Initialize()
		{
			// Only fills a null list. The serializing getter assigns its own list afterwards,
			// replacing this one.
			if (AcquisitionSamples == null)
			{
				AcquisitionSamples = new List<DataContractAcquisitionSample>();
			}
		}
		#endregion

		#region Public Static Function

		/// <summary>
		/// Wraps the whole sequence contract, with its nested parameters and samples, in one Event
		/// message.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "AcquisitionSequenceLogic validate the parameter before calling this method")]
		public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
												DataContractAcquisitionSequence viExtensionAcquisitionSequence)
		{
			// Serialize the data contract.
			return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType,
										  DataContractSerializationHelper.ToXml(viExtensionAcquisitionSequence));
		}

		#endregion

		#region Message Type Id

		public static Guid MessageType { get { return MessageTypeId; } }

		/// <summary>
		/// Returns null on a type mismatch. Otherwise it returns the deserialized contract, whose
		/// AcquisitionSamples is non-null because of OnDeserialized.
		/// </summary>
		public static DataContractAcquisitionSequence Create(VIExtensionMessage viExtensionMessage)
		{
			DataContractAcquisitionSequence dataContractAcquisitionSequence;
			try
			{
				if (MessageType != viExtensionMessage.MessageType)
				{
					return null;
				}
				dataContractAcquisitionSequence = DataContractSerializationHelper.FromXml<DataContractAcquisitionSequence>(viExtensionMessage.MessageBody);
			}
			catch (Exception)
			{
				throw new Exception("VIExtensionMessage doesn't contain VIExtensionAcquisitionSequence");
			}
			return dataContractAcquisitionSequence;
		}

		#endregion

		#region Constructor

		public DataContractAcquisitionSequence()
		{
			Initialize();
		}

		#endregion
	}
	#endregion
}
