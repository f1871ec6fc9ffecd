using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;

namespace Brimerel.Torrerix.Adapt.Signature.SignatureProvider
{
   /// <summary>
   /// The interface for publishing Adapt signature packets
   /// </summary>
   internal interface ISignaturePublisher
   {
      /// <summary>
      /// Publish signature via different methods
      /// </summary>
      /// <param name="signatures"></param>
      /// <param name="adaptSignature"></param>
      void PublishSignaturePackets(List<SerializedSignatureWithId> signatures, AdaptSignature adaptSignature);

      /// <summary>
      /// explicitly publish to disk
      /// </summary>
      /// <param name="instrumentSignatures"></param>
      void PublishSignaturesToDisk(IDictionary<Tuple<string, string>, string> instrumentSignatures);

      /// <summary>
      /// write the declaration to disk
      /// </summary>
      /// <param name="declarationSignature"></param>
      void PublishDeclarationToDisk(string declarationSignature);
   }
}
