// Stands in for the Foundation platform's AcquisitionParameters data type: the settings shared
// by every sample of an acquisition sequence.
using System;
using System.Linq;
using Brimerel.Interfaces.AcquisitionService_V1;

namespace BrimerelFisher.Foundation.Data
{
    [Serializable]
    public class AcquisitionParameters : ICloneable
    {
        /// <summary>
        /// Number of user label slots a sequence has.
        /// </summary>
        public const int MaxNumOfUserLabels = 20;

        private string[] _userLabels;

        public AcquisitionParameters(string userName, bool shouldStartWhenReady, DeviceOperatingMode postRunMode, string[] deviceNames)
        {
            UserName = userName;
            ShouldStartWhenReady = shouldStartWhenReady;
            PostRunMode = postRunMode;
            DeviceNames = deviceNames ?? new string[0];
            PreAcquisitionProgram = new Program(string.Empty, false);
            PostAcquisitionProgram = new Program(string.Empty, false);
            UserLabels = new string[0];
        }

        public string UserName { get; set; }

        public bool ShouldStartWhenReady { get; set; }

        public DeviceOperatingMode PostRunMode { get; set; }

        public string[] DeviceNames { get; set; }

        public int StartDeviceIndex { get; set; }

        /// <summary>
        /// The device at StartDeviceIndex, or empty when the index is outside DeviceNames.
        /// </summary>
        public string StartDeviceName
        {
            get
            {
                return StartDeviceIndex >= 0 && StartDeviceIndex < DeviceNames.Length ? DeviceNames[StartDeviceIndex] : string.Empty;
            }
        }

        public string TrayName { get; set; }

        public BarcodeErrorAction BarcodeErrorAction { get; set; }

        public string OriginalSequenceFileName { get; set; }

        public string WorkingSequenceFileName { get; set; }

        public string FinalDestinationFolder { get; set; }

        public bool HasFinalDestinationFolder
        {
            get { return !string.IsNullOrEmpty(FinalDestinationFolder); }
        }

        public Program PreAcquisitionProgram { get; set; }

        public Program PostAcquisitionProgram { get; set; }

        /// <summary>
        /// Always MaxNumOfUserLabels slots: a shorter array is padded with empty labels, and labels
        /// past the last slot are not kept.
        /// </summary>
        public string[] UserLabels
        {
            get
            {
                return _userLabels;
            }
            set
            {
                _userLabels = Enumerable.Repeat(string.Empty, MaxNumOfUserLabels).ToArray();
                if (value != null)
                {
                    Array.Copy(value, _userLabels, Math.Min(value.Length, MaxNumOfUserLabels));
                }
            }
        }

        public object Clone()
        {
            var clone = (AcquisitionParameters)MemberwiseClone();
            clone.DeviceNames = (string[])DeviceNames.Clone();
            clone._userLabels = (string[])_userLabels.Clone();
            clone.PreAcquisitionProgram = (Program)PreAcquisitionProgram?.Clone();
            clone.PostAcquisitionProgram = (Program)PostAcquisitionProgram?.Clone();
            return clone;
        }
    }
}
