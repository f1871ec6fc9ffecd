/*
 * Carries a failed command's module result code next to its message and keeps that code across
 * serialization. ThermotorIO's HandleResultCode throws it with text from ModuleErrorCodesToString
 * and stores the raw result byte in ModuleErrorCode. GetObjectData and the protected constructor
 * write and read the same entry name, so both must change together.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Brimerel.Automation.Motion.Devices.MisaTo
{
    [Serializable]
    public class ThermotorIOException : Exception
    {
        #region Fields

        /// <summary>
        /// Stored as Int32 rather than ModuleErrorCodes, so a result byte with no enum member, such
        /// as 200, is still kept as received.
        /// </summary>
        private Int32 moduleErrorCode;

        #endregion
        #region Properties

        public Int32 ModuleErrorCode
        {
            get
            {
                return this.moduleErrorCode;
            }
            set
            {
                this.moduleErrorCode = value;
            }
        }

        #endregion

        #region Implement Serializable interface

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Serialize data specific to this exception
            base.GetObjectData(info, context);
            // The deserialization constructor reads this entry back, and GetValue there throws if
            // it is missing.
            info.AddValue("ModuleErrorCode", ModuleErrorCode);
        }

        #endregion

        #region Constructors

        public ThermotorIOException()
            : base()
        {
        }

        /// <summary>
        /// None of these constructors sets a code, so ModuleErrorCode stays 0, the Success value,
        /// until assigned.
        /// </summary>
        public ThermotorIOException(String message)
            : base(message)
        {
        }

        public ThermotorIOException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor demanded by the Serializable interface
        /// </summary>
        /// <param name="info">Fields from the saved exception</param>
        /// <param name="context">Information about the stack the exception occurred in</param>
        protected ThermotorIOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Deserialize data specific to this exception
            ModuleErrorCode = (Int32)info.GetValue("ModuleErrorCode", typeof(Int32));
        }

        #endregion
    }
}
