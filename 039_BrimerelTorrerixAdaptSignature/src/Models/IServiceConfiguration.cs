namespace Brimerel.Torrerix.Adapt.Signature.Models
{
   /// <summary>
   /// The configuration carried from the tray application to the signature plugin
   /// </summary>
   internal interface IServiceConfiguration
   {
      /// <summary>
      /// locally publish functions
      /// </summary>
      bool PublishLocally { get; }

      /// <summary>
      /// The publishing interval
      /// </summary>
      double HourlyPublishInterval { get; }
   }
}
