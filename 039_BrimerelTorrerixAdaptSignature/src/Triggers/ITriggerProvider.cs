/*
 * Declares triggers that turn values from a provider into signature data, and providers that
 * enumerate values and look them up by name and unit.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
   internal interface IItemTrigger<TValue, TResult>
   {
      IEnumerable<TResult> GetSignatureData(IValueProvider<TValue> valueProvider);
   }

   internal interface IValueProvider<T> : IEnumerable<T>
   {
      T GetValue(string name, string unit);
   }
}
