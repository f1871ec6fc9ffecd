namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
   /// <summary>
   /// The token resolver interface.
   /// Token resolvers can be used by the resolver in order to 
   /// resolve content with placeholders which need resolved
   /// </summary>
   internal interface ITokenResolver
   {
      /// <summary>
      /// Resolves a token
      /// </summary>
      /// <param name="token">The token that should get resolved</param>
      /// <returns>The replacement string for the token</returns>
      string ResolveToken(string token);
   }
}
