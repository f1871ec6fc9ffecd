using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Brimerel.Adapt.Signature.Contracts.Signature;
using Newtonsoft.Json.Linq;

namespace Brimerel.Torrerix.Adapt.Signature.Resolvers
{
	/// <summary>
	/// Replaces &lt;...&gt; tokens found in string, Uri and JObject values reachable through public
	/// properties. Each token resolver is asked in list order.
	/// </summary>
	internal class Resolver
	{
		/// <summary>
		/// A token is '&lt;', one or more characters other than '&gt;', then '&gt;', e.g.
		/// "&lt;DeviceId&gt;".
		/// </summary>
		private const string TokenPattern = "<[^>]+>";

		internal Resolver(IEnumerable<ITokenResolver> tokenResolvers)
		{
			m_TokenResolvers = tokenResolvers ?? throw new ArgumentNullException(nameof(tokenResolvers));
		}

		internal Resolver(ITokenResolver tokenResolver) : this(new List<ITokenResolver> { tokenResolver })
		{
		}

		/// <summary>
		/// Resolves all tokens in a <see cref="SignaturePacket"/>.
		/// </summary>
		/// <param name="signature">The signature that will have its tokens resolved.</param>
		/// <exception cref="ArgumentNullException"></exception>
		internal virtual void Resolve(SignaturePacket signature)
		{
			if (signature == null)
			{
				throw new ArgumentNullException(nameof(signature));
			}

			ResolveProperties(GetProperties(signature.GetType()), signature);
		}

		/// <summary>
		/// Resolves all tokens in a <see cref="DeclarationComponentItem"/>.
		/// </summary>
		/// <param name="declarationItem">The declarationItem that will have its tokens resolved.</param>
		/// <exception cref="ArgumentNullException"></exception>
		internal virtual void Resolve(DeclarationComponentItem declarationItem)
		{
			if (declarationItem == null)
			{
				throw new ArgumentNullException(nameof(declarationItem));
			}

			ResolveProperties(GetProperties(declarationItem.GetType()), declarationItem);
		}

		/// <summary>
		/// Resolves all tokens in a <see cref="SignatureItemBase"/>.
		/// </summary>
		/// <param name="signatureItem">The signatureItem that will have its tokens resolved.</param>
		/// <exception cref="ArgumentNullException"></exception>
		internal virtual void Resolve(SignatureItemBase signatureItem)
		{
			if (signatureItem == null)
			{
				throw new ArgumentNullException(nameof(signatureItem));
			}

			ResolveProperties(GetProperties(signatureItem.GetType()), signatureItem);
		}


		/// <summary>
		/// Returns the resolved string value or the original string value if there are no tokens that can be resolved.
		/// </summary>
		/// <param name="value">original string value</param>
		/// <param name="resolvedValue">resolved or original string value</param>
		/// <returns><c>true</c> if there was at least one token to resolve, otherwise <c>false</c></returns>
		internal bool TryResolveValue(string value, out string resolvedValue)
		{
			var result = s_TokenRegex.Match(value);
			if (result.Success)
			{
				resolvedValue = value;

				// Replace swaps every occurrence of a token at once. As a result, all copies of
				// <NewId> in one string share the first GUID; later matches find nothing left to
				// replace.
				for (; result.Success; result = result.NextMatch())
				{
					var solvedToken = ResolveToken(result.Value);
					if (solvedToken != result.Value)
					{
						resolvedValue = resolvedValue.Replace(result.Value, solvedToken);
					}
				}

				// This is false when no token resolved, even though tokens were found.
				return resolvedValue != value;
			}

			resolvedValue = value;
			return false;
		}

		/// <summary>
		/// Goes over an array of <see cref="PropertyInfo"/>. 
		/// Tries to resolve token if property value is a string. 
		/// Method is called recursively if value is a class or an array/list/etc. 
		/// </summary>
		/// <param name="propertyInfos">array of <see cref="PropertyInfo"/> to resolve</param>
		/// <param name="instance">instance owning the array of <see cref="PropertyInfo"/></param>
		protected virtual void ResolveProperties(PropertyInfo[] propertyInfos, object instance)
		{
			foreach (var propInfo in propertyInfos)
			{
				// DateTimeOffset properties named TimeStart or TimeEnd count as unset when their
				// date equals MinValue's date, and are then stamped with the current time. Any
				// other date is kept.
				if(propInfo.Name == "TimeStart" ||
				   propInfo.Name == "TimeEnd")
				{
					if (propInfo.PropertyType == typeof(DateTimeOffset))
					{
						var value = propInfo.GetValue(instance);
						if(value == null)
						{
							continue;
						}

						var dateTimeOffsetValue = (DateTimeOffset)value;
						if(dateTimeOffsetValue.Year != DateTimeOffset.MinValue.Year ||
						   dateTimeOffsetValue.Month != DateTimeOffset.MinValue.Month ||
						   dateTimeOffsetValue.Day != DateTimeOffset.MinValue.Day)
						{
							continue;
						}

						propInfo.SetValue(instance, DateTimeOffset.Now);
						continue;
					}
				}

				// Strings are resolved in place. Class-typed, non-indexed properties other than
				// object are walked recursively.
				if (propInfo.PropertyType == typeof(string))
				{
					ResolveValue(propInfo, instance);
				}

				else if (propInfo.PropertyType.IsClass &&
						 propInfo.PropertyType != typeof(object) &&
						 propInfo.GetIndexParameters().Length == 0)
				{
					var value = propInfo.GetValue(instance);
					if (value == null)
					{
						continue;
					}

					// List elements are written back because strings and Uris come back as new
					// instances. Items of other enumerables cannot be replaced, so only objects
					// changed in place are affected.
					if (value is System.Collections.IList valueList)
					{
						for (var i = 0; i < valueList.Count; i++)
						{
							var item = valueList[i];
							var resolvedValue = ResolvePropertyValue(item);
							valueList[i] = resolvedValue;
						}
					}
					else if (value is System.Collections.IEnumerable valueEnums)
					{
						foreach (var item in valueEnums)
						{
							ResolvePropertyValue(item);
						}
					}
					else
						ResolvePropertyValue(value);
				}
			}
		}


		/// <summary>
		/// Tokens defined in the properties of types JToken, Uri and string or in classes are resolved
		/// </summary>
		/// <param name="propertyValue"> values of the properties</param>
		/// <returns> the modified properties value</returns>
		protected virtual object ResolvePropertyValue(object propertyValue)
		{
			if (propertyValue == null)
			{
				return null;
			}

			switch (propertyValue)
			{
				case string strValue:
				{
					if (TryResolveValue(strValue, out var newValue))
					{
						return newValue;
					}
					break;
				}
				case Uri uriValue:
				{
					if (TryResolveValue(propertyValue.ToString(), out var newUriStr))
					{
						// A resolved text that is not a valid absolute URI makes the Uri
						// constructor throw.
						return new Uri(newUriStr);
					}
					return uriValue;
				}
				default:
				{
					// A JObject is rewritten through its keys and values and is not walked through
					// reflection.
					if (ResolveJsonObject(propertyValue as JObject))
					{
						return propertyValue;
					}

					break;
				}
			}

			var propertyInfos = GetProperties(propertyValue.GetType());
			if (propertyInfos != null && propertyInfos.Length > 0)
			{
				ResolveProperties(propertyInfos, propertyValue);
			}

			return propertyValue;
		}

		/// <summary>
		/// Trys to resolve a property of type string using <see cref="TryResolveValue"/>.
		/// </summary>
		/// <param name="propInfo">property to resolve</param>
		/// <param name="instance">instance owning the property</param>
		protected virtual void ResolveValue(PropertyInfo propInfo, object instance)
		{
			var value = propInfo.GetValue(instance);
			if (value == null)
			{
				return;
			}

			var stringValue = value.ToString();
			if (TryResolveValue(stringValue, out var newValue))
			{
				// A value that resolves to blank is stored as null, e.g. a token that resolves to
				// an empty string.
				if (string.IsNullOrWhiteSpace(newValue))
				{
					newValue = null;
				}

				propInfo.SetValue(instance, newValue);
			}
		}

		/// <summary>
		/// Resolve a token
		/// Usually the token starts with '<' and ends with '>' but that is not necessarily the case.e.g. $RecordingTime
		/// </summary>
		/// <param name="token">The token to resolve</param>
		/// <returns>The resolved value, or the token itself if no resolver could resolve it</returns>
		protected virtual string ResolveToken(string token)
		{
			// note: special handling of NewId comes first because
			// otherwise the last iteration amongst the resolvers will create a new value
			if (token == "<NewId>")
			{
				// The "N" format gives 32 hex digits without hyphens.
				return Guid.NewGuid().ToString("N");
			}

			// The first resolver that changes the token wins, so list order sets precedence.
			foreach (var resolver in m_TokenResolvers)
			{
				var resolvedToken = resolver.ResolveToken(token);
				if (resolvedToken != token)
				{
					return resolvedToken;
				}
			}

			return token;
		}

		/// <summary>
		/// This method has a built in cache that will reduce the number of calls to Type.GetProperties for each base class.
		/// </summary>
		/// <param name="type">The type that should have its properties returned</param>
		private static PropertyInfo[] GetProperties(Type type)
		{
			PropertyInfo[] value;

			// The cache is static and shared by all instances, so access is locked.
			lock (s_PropertyInfoCache)
			{
				if (!s_PropertyInfoCache.TryGetValue(type.TypeHandle, out value))
				{
					value = type.GetProperties();
					s_PropertyInfoCache.Add(type.TypeHandle, value);
				}
			}

			return value;
		}

		/// <summary>
		/// Trys to resolve an entire <see cref="JObject"/> using <see cref="TryResolveValue"/>.
		/// </summary>
		/// <param name="jsonObject"><see cref="JObject"/> to resolve</param>
		/// <returns> <c>true</c> if a <see cref="JObject"/> was passed as a parameter</returns>
		private bool ResolveJsonObject(JObject jsonObject)
		{
			if (jsonObject == null)
			{
				return false;
			}

			// A copy is iterated because Remove and Add change the object. A changed pair is moved
			// to the end of the object, and its value is stored as the resolved text, so a nested
			// object becomes a string.
			var originalJsonObject = new List<KeyValuePair<string, JToken>>(jsonObject);
			foreach (var pair in originalJsonObject)
			{
				var resolvedKey = TryResolveValue(pair.Key, out var newKey);
				var resolvedValue = TryResolveValue(pair.Value.ToString(), out var newValue);
				if (resolvedKey || resolvedValue)
				{
					jsonObject.Remove(pair.Key);
					jsonObject.Add(newKey, newValue);
				}
			}

			return true;
		}

		private static readonly Regex s_TokenRegex = new Regex(TokenPattern);

		/// <summary>Cache for <see cref="PropertyInfo"/>.</summary>
		private static readonly Dictionary<RuntimeTypeHandle, PropertyInfo[]> s_PropertyInfoCache = new Dictionary<RuntimeTypeHandle, PropertyInfo[]>();
		private readonly IEnumerable<ITokenResolver> m_TokenResolvers;
	}
}
