/*
 * Contract for the log store. It bulk-adds log messages and returns paged raw messages, analyzed
 * source-target pairs, computers and regions. It also links regions to messages using a region
 * database path. Writes report a BulkWriteOperationResult with failed entities and an error type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data.DiscoveryLogger;
using Brimerel.Torrerix.Discovery.Data.Entities;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IDiscoveryLoggerDataProvider
    {
        Task<BulkWriteOperationResult<DiscoveryLogMessage>> AddLogMessages(ICollection<DiscoveryLogMessage> messages, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the other reads, this takes its own request with nullable page fields and fixed
        /// filter properties, not the generic filter request.
        /// </summary>
        Task<FetchPagedResult<DiscoveryLogAnalyzedMessage>> GetAnalyzedLogMessages(GetAnalyzedMessagesRequest request, CancellationToken cancellationToken = default(CancellationToken));
        Task<FetchPagedResult<LogComputer>> GetComputers(FetchPagingRequest<FetchFilterParameter> fetchRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<FetchPagedResult<DiscoveryLogMessage>> GetLogMessages(FetchPagingRequest<FetchFilterParameter> fetchRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<FetchPagedResult<LogRegion>> GetRegions(FetchPagingRequest<FetchFilterParameter> fetchRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<BulkWriteOperationResult<LogRegion>> LinkRegionsAndMessages(LinkRegionsAndMessagesRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
