using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Brimerel.Automation.Motion.Devices.ThermotorClient
{
    /// <summary>
    /// Raised when a Thermotor module (or its boot loader) answers with a non-zero result code,
    /// or when a reply or a firmware file cannot be used.
    /// </summary>
    [Serializable]
    public class ThermotorException : Exception
    {
        private Int32 moduleErrorCode;

        public Int32 ModuleErrorCode
        {
            get { return this.moduleErrorCode; }
            set { this.moduleErrorCode = value; }
        }

        public ThermotorException()
            : base()
        {
        }

        public ThermotorException(String message)
            : base(message)
        {
        }

        public ThermotorException(String message, Exception inner)
            : base(message, inner)
        {
        }

        protected ThermotorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ModuleErrorCode = info.GetInt32("ModuleErrorCode");
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ModuleErrorCode", ModuleErrorCode);
        }
    }
}
