using System.Collections.Generic;
using System.Linq;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Common;
using Brimerel.Torrerix.Sdk.Instruments;
using Brimerel.Torrerix.Sii.Interfaces;
using ServerReadyCheckResultItem = Mivotor.Torrerix.Instruments.Server.ReadyCheckResultItem;
using SdkAuditLevel = Brimerel.Torrerix.Sdk.Interfaces.Instruments.AuditLevel;
using ServerAuditLevel = Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// Contains all info from the ready check.  The client should always use these properties instead of the actual result after calling StartInjection.
    /// </summary>
    /// <remarks>
    /// The actual result of the Validate, etc. calls in SimpleInstrumentInterface can be null of course.  
    /// Thats why one would want to use only this class after the call.
    /// </remarks>  
    internal class SiiValidationResult: ISiiValidationResult
    {
        /// <summary>
        /// Starts invalid with no items. Join sets IsValid itself after using this constructor.
        /// </summary>
        internal SiiValidationResult()
        {
            Items = new List<IReadyCheckResultItem>();
            IsValid = false;
        }

        /// <summary>
        /// Null results count as valid with an empty Items list. Only Error or Fatal items make
        /// the result invalid; other levels do not.
        /// </summary>
        internal SiiValidationResult(IReadyCheckResults checkResults)
        {
            IsValid = true;
            Items = new List<IReadyCheckResultItem>();
            if (checkResults != null)
            {
                Items = checkResults.Items;
                if (checkResults.Items.Any(item => item.Level == SdkAuditLevel.Error || item.Level == SdkAuditLevel.Fatal))
                {
                    IsValid = false;
                }
            }
        }
        /// <summary>
        /// Null input gives a valid result with an empty list. Each server item is wrapped, and any
        /// Error or Fatal item marks the result invalid.
        /// </summary>
        internal SiiValidationResult(IEnumerable<ServerReadyCheckResultItem> checkResults)
        {
            IsValid = true;
            var resultItems = new List<IReadyCheckResultItem>();
            if (checkResults != null)
            {
                foreach (var resultItem in checkResults)
                {
                    if (resultItem.Level == ServerAuditLevel.Error || resultItem.Level == ServerAuditLevel.Fatal)
                        IsValid = false;
                    resultItems.Add(new ReadyCheckResultItem(resultItem));
                }
            }
            Items = resultItems;
        }

        /// <summary>
        /// Does not use this instance. Items keep their order, first then second, and the result is
        /// valid only when both inputs are.
        /// </summary>
        internal SiiValidationResult Join(SiiValidationResult first, SiiValidationResult second)
        {
            var aResult = new SiiValidationResult {IsValid = first.IsValid && second.IsValid};
            var list = new List<IReadyCheckResultItem>(first.Items);
            list.AddRange(second.Items);
            aResult.Items = list;
            return aResult;
        }

        #region ISiiValidationResult members

        public IEnumerable<IReadyCheckResultItem> Items { get; internal set; }

        public bool IsValid { get; internal set; }

        #endregion
    }
}
