using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;

namespace Brimerel.Torrerix.Adapt.Signature.SignatureProvider
{
   /// <summary>
   /// The interface for the signature manager
   /// </summary>
   internal interface ISignatureManager : IDisposable
   {
      /// <summary>
      /// try to get the declaration signature for each root module
      /// </summary>
      /// <param name="declarationSignatureRequests"></param>
      /// <param name="serializedDeclarationPerDevice"></param>
      /// <param name="error"></param>
      /// <returns></returns>
      bool TryGetDeclarationSignaturePerRootModule(IList<DeclarationSignatureRootModuleRequest> declarationSignatureRequests, out IList<DeclarationSignatureRootModuleReply> serializedDeclarationPerDevice, out string error);
   }
}
