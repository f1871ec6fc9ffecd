namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Defines the known acquisition peer types.  These MUST fall within the list of valid
    /// xsd:nmToken values.  This is a strongly typed enum built on a fixed set of well known
    /// type identifiers.
    /// </summary>
    [Serializable]
    public class PeerType
    {
        private const string AllDevicesDef = "AllDevices";
        private const string AllDef = "All";
        private const string ApplicationsDef = "Applications";
        private readonly Guid _current;
        private readonly Guid _entityId = Guid.Empty;
        private static readonly string[] DefaultPeerNames = 
                                                                    { 
                                                                        "MsDevice", "LcDevice", "GcDevice",
                                                                        "AsDevice", "DetectorDevice", "OtherDevice", 
                                                                        AllDevicesDef, ApplicationsDef, AllDef,
                                                                        "AcquisitionService", "ControlsContainer", "PlatformEnterpriseService",
                                                                        "CustomType", "Entity", "NotDefined" 
                                                                    };

        private static readonly Guid[] DefaultPeerNamesInGuid =
                                                                    { 
                                                                        new Guid("69DE6517-F6DD-4874-B426-18099F33A2C1"), // MsDevice
                                                                        new Guid("8D5AF28E-79C8-4e8c-BD5C-E4A43AE8416B"), // LcDevice
                                                                        new Guid("9AD54CE1-4040-46c3-B529-888199D97A63"), // GcDevice
                                                                        new Guid("69266584-390D-4c86-B2A4-7F6C736FA4CF"), // AsDevice
                                                                        new Guid("D319B014-F837-4d0f-BB4B-EACA5B9A63C8"), // DetectorDevice
                                                                        new Guid("20F2D1B3-82CE-4941-AE76-159888AF0236"), // OtherDevice
                                                                        new Guid("FF651576-6EEB-4937-9BB0-79D3FF82FBB9"), // AllDevices
                                                                        new Guid("94C6D887-33D5-465a-88A6-C7F00EB925DF"), // Applications
                                                                        new Guid("237291A5-9D92-4e2e-B2AE-A0DC4A4B610A"), // All
                                                                        new Guid("371F7217-90F9-4bf1-87AC-42FA15A9F9E8"), // AcquisitionService
                                                                        new Guid("30108A76-0CB2-44ab-BB5F-952E3B49B302"), // ControlsContainer
                                                                        new Guid("443BFF92-5F17-47dc-BFAB-C77CD534B18A"), // PlatformEnterpriseService
                                                                        new Guid("07DFD7B0-DE34-4757-97E1-2EFC227DB7F0"), // CustomType
                                                                        new Guid("CF77199B-11E4-419c-B40F-CA3626A0C133"), // Entity
                                                                        new Guid("4C9A2061-CA54-4208-A43E-D9F8A79448DE"), // NotDefined
                                                                    };

        private static readonly Dictionary<Guid, string> DefaultTypes = new Dictionary<Guid, string>();

        private static readonly List<string> DeviceTypes = new List<string>();

        static PeerType()
        {
            bool isAllDevice = true;
            for (int i = 0; i < DefaultPeerNames.Length; i++)
            {
                DefaultTypes.Add(DefaultPeerNamesInGuid[i], DefaultPeerNames[i]);
                if (isAllDevice && DefaultPeerNames[i].CompareTo(AllDevicesDef) == 0)
                {
                    DeviceTypes.Add(DefaultPeerNames[i]);
                    isAllDevice = false;
                }

                if (isAllDevice)
                {
                    DeviceTypes.Add(DefaultPeerNames[i]);
                }
            }
        }        

        public PeerType()
        {
        }

        /// <summary>
        /// Checks if it is a valid peer friendly type.
        /// </summary>
        /// <param name="peerType">type in friendly name</param>
        /// <returns>true if valid friendly type</returns>
        public static bool IsValidFriendlyName(string peerType)
        {
            return !string.IsNullOrEmpty(peerType) && DefaultPeerNames.Contains(peerType);
        }

        /// <summary>
        /// Checks if it is a valid peer string representation.
        /// </summary>
        /// <param name="peerTypeInGuid">In guid representation</param>
        /// <returns>true if valid guid</returns>
        public static bool IsValidStringRepresentationOfDefaultType(string peerTypeInGuid)
        {
            return IsValidGuid(peerTypeInGuid) && DefaultPeerNamesInGuid.Contains(new Guid(peerTypeInGuid)); 
        }

        /// <summary>
        /// Gets the string representation of the peer type
        /// </summary>
        public string StringRepresentation
        {
            get
            {
                return _current.ToString();
            }
        }

        /// <summary>
        /// Gets the friendly name of the peer type
        /// </summary>
        public string FriendlyName
        {
            get
            {
                if (!DefaultTypes.ContainsKey(_current))
                {
                    return string.Empty;
                }

                return DefaultTypes[_current];
            }
        }

        /// <summary>
        /// Creates an instance of the PeerType class for specific entity id with Entity type.
        /// </summary>
        /// <param name="entityId">Entity guid</param>
        public PeerType(string entityId) : this(SystemIdentityUtility.ToDeterministicGuid(entityId))
        {
        }

        /// <summary>
        /// Creates an instance of the PeerType class for specific peer type.
        /// </summary>
        /// <param name="typeInGuid">guid of the peer type</param>
        public PeerType(Guid typeInGuid)
        {
            if (Guid.Empty == typeInGuid)
            {
                this._current = OtherDevice._current;
                return;
            }

            if (!DefaultPeerNamesInGuid.Contains(typeInGuid))
            {
                this._current = Entity._current;
                this._entityId = typeInGuid;
                return;
            }

            this._current = typeInGuid;
        }

        /// <summary>
        /// Gets a value indicating whether the PeerType is Entity.
        /// </summary>
        public bool IsEntity
        {
            get
            {
                return this._current == Entity._current;
            }
        }

        /// <summary>
        /// Gets the entity id if the type is Entity, Guid.Empty otherwise.
        /// </summary>
        public Guid EntityId
        {
            get
            {
                return this._current == Entity._current ? this._entityId : Guid.Empty;
            }
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="x">first peer type</param>
        /// <param name="y">second peer type</param>
        /// <returns>true if two objects are equal, false otherwise</returns>
        public static bool operator ==(PeerType x, PeerType y)
        {
            return object.Equals(x, y);
        }

        /// <summary>
        /// Non-equality operator.
        /// </summary>
        /// <param name="x">first peer type</param>
        /// <param name="y">second peer type</param>
        /// <returns>true if two objects are not equal, false otherwise</returns>
        public static bool operator !=(PeerType x, PeerType y)
        {
            return !object.Equals(x, y);
        }

        /// <summary>
        /// Gets the hash code of the peer type
        /// </summary>
        /// <returns>the hash code</returns>
        public override int GetHashCode()
        {
            return _current.GetHashCode() ^ _entityId.GetHashCode();
        }

        /// <summary>
        /// Checks for equality of two Peer type objects
        /// </summary>
        /// <param name="obj">other peer type object</param>
        /// <returns>true if two objects are equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is PeerType))
            {
                return false;
            }

            bool ret = 0 == _current.CompareTo(((PeerType)obj)._current);
            if (ret && _current == Entity._current)
            {
                ret = 0 == _entityId.CompareTo(((PeerType)obj)._entityId);
            }

            return ret;
        }

        /// <summary>
        /// Converts from the friendly names to peer type object
        /// </summary>
        /// <param name="friendlyNames">array of friendly names</param>
        /// <returns>list of peer types</returns>
        public static List<PeerType> ConvertFromFriendlyNames(string[] friendlyNames)
        {
            var ret = new List<PeerType>();
            if (friendlyNames == null || friendlyNames.Length == 0)
            {
                return ret;
            }
            
            foreach (var name in friendlyNames)
            {
                if (DefaultPeerNames.Contains(name))
                {
                    ret.Add(GetPeerType(name));
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts from the string representation in guid format peer type to peer type object
        /// </summary>
        /// <param name="peerTypesInGuid">string representation in the guid format</param>
        /// <returns>list of peer types</returns>
        public static List<PeerType> ConvertFromStringRepresentations(string[] peerTypesInGuid)
        {
            var ret = new List<PeerType>();
            if (peerTypesInGuid == null || peerTypesInGuid.Length == 0)
            {
                return ret;
            }

            foreach (var type in peerTypesInGuid)
            {
                if (IsValidStringRepresentationOfDefaultType(type))
                {
                    ret.Add(GetPeerType(new Guid(type)));
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the peer type object for a friendly name.
        /// </summary>
        /// <param name="friendlyName">friendly name</param>
        /// <returns>peer type object</returns>
        public static PeerType GetPeerType(string friendlyName)
        {
            if (!string.IsNullOrEmpty(friendlyName) && DefaultPeerNames.Contains(friendlyName))
            {
                return DefaultTypes.Where(map => 0 == map.Value.CompareTo(friendlyName))
                                .Select(map => new PeerType(map.Key)).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Returns the peer type object for a peer type in guid format.
        /// </summary>
        /// <param name="peerTypeInGuid">peer guid </param>
        /// <returns>peer type object</returns>
        public static PeerType GetPeerType(Guid peerTypeInGuid)
        {
            PeerType peerType = null;
            if (!(peerTypeInGuid == Guid.Empty) && DefaultPeerNamesInGuid.Contains(peerTypeInGuid))
            {
                peerType = new PeerType(peerTypeInGuid);
            }

            return peerType;
        }

        /// <summary>
        /// Gets the MS device type.
        /// </summary>
        public static PeerType MsDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[0]); }
        }

        /// <summary>
        /// Gets the Liquid Chromatography (LC) type.
        /// </summary>
        public static PeerType LcDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[1]); }
        }

        /// <summary>
        /// Gets the Gas Chromatography (GC) type.
        /// </summary>
        public static PeerType GcDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[2]); }
        }

        /// <summary>
        /// Gets the Autosampler (AS) type.
        /// </summary>
        public static PeerType AsDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[3]); }
        }

        /// <summary>
        /// Gets the Detector (DET) type.
        /// </summary>
        public static PeerType DetectorDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[4]); }
        }

        /// <summary>
        /// Gets the Other Devices type.
        /// </summary>
        public static PeerType OtherDevice
        {
            get { return new PeerType(DefaultPeerNamesInGuid[5]); }
        }

        /// <summary>
        /// Gets the All Devices type.
        /// </summary>
        public static PeerType AllDevices
        {
            get { return new PeerType(DefaultPeerNamesInGuid[6]); }
        }

        /// <summary>
        /// Gets the Application type.
        /// </summary>
        public static PeerType Applications
        {
            get { return new PeerType(DefaultPeerNamesInGuid[7]); }
        }

        /// <summary>
        /// Gets the All type.
        /// </summary>
        public static PeerType All
        {
            get { return new PeerType(DefaultPeerNamesInGuid[8]); }
        }

        /// <summary>
        /// Gets the Acquisition Server type.
        /// </summary>
        public static PeerType AcquisitionService
        {
            get { return new PeerType(DefaultPeerNamesInGuid[9]); }
        }

        /// <summary>
        /// Gets the Controls Container type.
        /// </summary>
        public static PeerType ControlsContainer
        {
            get { return new PeerType(DefaultPeerNamesInGuid[10]); }
        }

        /// <summary>
        /// Gets the Platform Enterprise Service type.
        /// </summary>
        public static PeerType PlatformEnterpriseService
        {
            get { return new PeerType(DefaultPeerNamesInGuid[11]); }
        }

        /// <summary>
        /// Gets the Custom Type.
        /// </summary>
        public static PeerType CustomType
        {
            get { return new PeerType(DefaultPeerNamesInGuid[12]); }
        }

        /// <summary>
        /// Gets the Entity type. Private so to prevent calling.
        /// </summary>
        private static PeerType Entity
        {
            get { return new PeerType(DefaultPeerNamesInGuid[13]); }
        }

        /// <summary>
        /// Gets the not defined type.
        /// </summary>
        public static PeerType NotDefined
        {
            get { return new PeerType(DefaultPeerNamesInGuid[14]); }
        }

        /// <summary>
        /// To contains device
        /// </summary>
        /// <param name="peerTypes">peer type list</param>
        /// <returns> true if contain device</returns>
        public static bool ContainDevice(List<PeerType> peerTypes)
        {
            bool ret = false;
            foreach (PeerType peer in peerTypes)
            {          
                if (DeviceTypes.Contains(peer.FriendlyName))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Identifies the string passed is Guid or not
        /// </summary>
        /// <param name="guidString">string</param>
        /// <returns>return true if it is a valid guid</returns>
        private static bool IsValidGuid(string guidString)
        {
            // is it a valid guid
            if (string.IsNullOrEmpty(guidString))
            {
                return false;
            }

            Regex regex = new Regex(@"^(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{12}(\}){0,1}$", RegexOptions.Compiled);
            return regex.IsMatch(guidString);
        }
    }
}
