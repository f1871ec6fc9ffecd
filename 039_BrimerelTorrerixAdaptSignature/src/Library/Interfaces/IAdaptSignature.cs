using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;

namespace Brimerel.Torrerix.Adapt.Signature.Library.Interfaces
{
   /// <summary>
   /// The interface for the plugin
   /// </summary>
   public interface IAdaptSignature : IDisposable
   {
      /// <summary>
      /// Event notifying of received signatures for each monitored instrument.
      /// </summary>
      event EventHandler<SerializedSignatureEventArgs> SignatureUpdates;

      /// <summary>
      /// get the declaration signature for each root module
      /// </summary>
      /// <param name="declarationSignatureRequests"></param>
      /// <returns></returns>
      IList<DeclarationSignatureRootModuleReply> GetDeclarationSignaturePerRootModule(IList<DeclarationSignatureRootModuleRequest> declarationSignatureRequests);
   }
}
