using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Adapt.Signature.Models;
using Brimerel.Torrerix.Adapt.Signature.Triggers;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
   /// <summary>
   /// The Signature Provider interface definition
   /// </summary>
   internal interface ISignatureProvider
   {
      /// <summary>
      /// Returns the instrument Signature per root module
      /// </summary>
      /// <returns></returns>
      IDictionary<Tuple<string, string>, SignaturePacketWithId> GetSignaturesPerRootModule();

      /// <summary>
      /// Returns the declaration signature per root module
      /// </summary>
      /// <returns></returns>
      IEnumerable<SignaturePacketWithId> GetDeclarationsPerRootModule();
      
      /// <summary>
      /// returns the declaration signature per root module
      /// </summary>
      /// <returns></returns>
      IList<DeclarationSignatureContainer> GetRootModuleDeclarations(string instrumentName);

      /// <summary>
      /// publish interval configuration parameter
      /// </summary>
      IServiceConfiguration ServiceConfiguration { get; }

      /// <summary>
      /// configuration has changed event
      /// </summary>
      event EventHandler ConfigurationChanged;

      /// <summary>
      /// Signature has changed
      /// </summary>
      event EventHandler SignatureReady;
   }
}

namespace Brimerel.Torrerix.Adapt.Signature.Monitors
{
   /// <summary>
   /// interface for the item monitor
   /// </summary>
   internal interface IItemMonitor
   {
      /// <summary>
      /// Trigger for this monitor
      /// </summary>
      string Trigger { get; }

      /// <summary>
      /// Generates signature items based on its current values wrapped in a list.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="valueProvider"></param>
      IEnumerable<SignatureItemBaseWithId> GenerateSignatureItems<T>(IValueProvider<T> valueProvider);
   }
}
