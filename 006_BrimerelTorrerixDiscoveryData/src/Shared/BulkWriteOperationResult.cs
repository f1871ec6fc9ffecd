/*
 * Outcome of a bulk write: a success flag, error text and kind, and the failed entities, typed as
 * IEntity rather than T.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class BulkWriteOperationResult<T> where T : IEntity
    {
        public string Error { get; set; }
        public ICollection<IEntity> FailedEntities { get; set; }
        public bool IsSuccessful { get; set; }
        public OperationResultErrorType ErrorType { get; set; }
    }
}
