/*
 * Reads and writes polymorphic ISpecification objects keyed on their "@type" property. Reading
 * maps the type string to a class name in the ISpecification namespace, creates that class by
 * reflection and lets the serializer fill its properties. Writing hands the object back to the
 * serializer with this converter switched off for one call, so the default contract is used
 * without re-entering WriteJson.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
using System.Text.RegularExpressions;

namespace Brimerel.Adapt.Specification.Contracts.SerializationHelper
{
    public class SpecificationJsonConverter : JsonConverter
    {
        public static readonly SpecificationJsonConverter Singleton = new SpecificationJsonConverter();

        [ThreadStatic]
        private static bool skipNextWrite;

        public override bool CanWrite
        {
            get
            {
                // Returns false once after WriteJson sets the flag, then clears it, so nested
                // specifications inside the object still go through this converter.
                if (!skipNextWrite) return true;
                skipNextWrite = false;
                return false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ISpecification).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            JObject jsonObject = JObject.Load(reader);

            if(jsonObject == null)
            {
                return null;
            }

            JProperty jsonProperty = jsonObject.Property("@type");

            if(jsonProperty == null)
            {
                // Without "@type" no class can be chosen, so the whole JSON text becomes the
                // exception message.
                throw new ArgumentNullException(jsonObject.ToString());
            }

            String stringValue = formatString(jsonProperty.Value.ToString());
            // Example: "adapt:UsageSpecification" passes formatString unchanged and loses its
            // "adapt:" prefix. It becomes
            // Brimerel.Adapt.Specification.Contracts.Specifications.UsageSpecification. The owl
            // Class IRI becomes OwlClassSpecification.
            object instance = Activator.CreateInstance(Type.GetType(typeof(ISpecification).Namespace + "." +  Regex.Replace(stringValue, @"(owl|cmd|adapt):", "")));

            serializer.Populate(jsonObject.CreateReader(), instance);

            return instance;
        }

        private string formatString(String inputString)
	    {
		    String type = String.Empty;
		
		    // The special forms are matched by substring in this order, so any value containing
		    // "adapt:Specification" maps to the AdaptVersion type. Null or empty input yields an
		    // empty string.
		    if (!string.IsNullOrEmpty(inputString))
		    {
			    if (inputString.Contains(SpecialTypeIRIs.OntologyTypeURI))
			    {
				    type = SpecificationTypes.OntologySpecificationType;
			    }
			    else if (inputString.Contains(SpecialTypeIRIs.OwlClassTypeURI))
			    {
				    type = SpecificationTypes.OwlClassSpecificationType;
			    }
			    else if (inputString.Contains(SpecificationTypes.SPEC_Type))
			    {
				    type = SpecificationTypes.AdaptSpecificationType;
			    }
			    else
			    {
				    type = inputString;
			    }
		    }
	
		    return type;
	    }
	
	    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	    {
		    if (!(value is String))
		    {
			    // Specification objects are written with the default contract.
			    skipNextWrite = true;
			    try
			    {
				    serializer.Serialize(writer, value);
			    }
			    finally
			    {
				    // Cleared even if the serializer never queried CanWrite or threw, so a later
				    // write on this thread is not skipped.
				    skipNextWrite = false;
			    }
			    return;
		    }

		    String objectString = (String)value;
		
		    if (!string.IsNullOrEmpty(objectString))
		    {
			    // String values are mapped back to their IRI forms, the reverse of formatString.
			    // Unmatched strings are written unchanged.
			    switch (objectString)
			    {
			    case SpecificationTypes.OntologySpecificationType:
                    value = SpecialTypeIRIs.OntologyTypeURI;
				    break;
			    case SpecificationTypes.OwlClassSpecificationType:
				    value = SpecialTypeIRIs.OwlClassTypeURI;
				    break;
			    case SpecificationTypes.AdaptSpecificationType:
				    value = SpecificationTypes.SPEC_Type;
				    break;

			    }
			    serializer.Serialize(writer, value);
		    }
		    else
		    {
			    serializer.Serialize(writer, value);
		    }
	    }
    }

}
