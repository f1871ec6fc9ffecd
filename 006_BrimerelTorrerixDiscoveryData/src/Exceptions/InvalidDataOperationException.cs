/*
 * Exception that carries an OperationResultErrorType alongside its message, so callers can branch
 * on the kind of error instead of parsing the text.
 */
using System;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data.Exceptions
{
    public class InvalidDataOperationException : Exception
    {
        public InvalidDataOperationException(string message, OperationResultErrorType operationResultErrorType)
            : base(message)
        {
            this.ErrorType = operationResultErrorType;
        }

        public OperationResultErrorType ErrorType { get; }
    }
}
