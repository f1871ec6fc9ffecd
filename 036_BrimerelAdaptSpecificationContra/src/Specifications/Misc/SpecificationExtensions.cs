/*
 * Extension methods that look up and check specifications inside a manifest's Graph.
 * GetManifestUrl identifies the manifest by its Ontology entry, and FullUriValue expands prefixed
 * ids through ContextMap. The validation methods combine these: a signature URL must equal the
 * manifest URL before the graph is searched for a spec whose expanded id equals the signature
 * spec.
 */
using System;
using System.Linq;

namespace Brimerel.Adapt.Specification.Contracts.Specifications.Misc
{
    public static class SpecificationExtensions
    {
        public static string GetManifestUrl(this Specification manifest)
        {
            var spec = manifest.Graph;
            if(spec == null)
            {
                return null;
            }
            else
            {
                // Matches the exact runtime type Ontology, not subclasses, and returns null when
                // no such entry exists.
                return spec.FirstOrDefault(x => x.GetType() == typeof(Ontology))?.Id;
            }
        }

        public static bool ValidateSpecifications(this Specification manifest, string signatureUrl, string signatureSpec)
	    {
		    // 404, 403 and 200 are local codes only. Just 200, meaning the URL matched and the
		    // spec was found, yields true.
		    int rc = 404;
		    if (signatureUrl == manifest.GetManifestUrl())
		    {
                rc = manifest.Graph.Any(x => manifest.FullUriValue(x.Id) == signatureSpec) ? 200 : 403;
		    }
		    return rc.Equals(200);
	    }

        public static string ValidateActions(this Specification manifest, string signatureUrl, string signatureSpec)
	    {
            string foundAt = null;
            if (signatureUrl == manifest.GetManifestUrl())
            {
                ISpecification spec = manifest.Graph.FirstOrDefault(x => FullUriValue(manifest, x.Id) == signatureSpec);
                string specTypeRes = "";
                if (spec != null)
                {
                    specTypeRes = spec.ValidateAction();
                }
                else
                {
                    specTypeRes = "Cannot find the manifest with sig_url=" + signatureUrl + " spec_url=" + signatureSpec;
                }

                foundAt = specTypeRes;
            }
            else
            {
                foundAt = "Cannot find manifest url for signature url=" + signatureUrl;
            }

            return foundAt;
	    }

        public static string ValidateActions(this Specification manifest)
        {
            if (manifest.Graph == null)
            {
                return "Failed action validation - Graph is null.";
            }

            // string.Join treats null results as empty, so when every check returns null the
            // method returns null.
            var validationError = string.Join("", manifest.Graph.Select(x => x.ValidateAction()));

            if (!string.IsNullOrEmpty(validationError))
            {
                return validationError;
            }

            return null;
        }

	    public static string FullUriValue(this Specification manifest, string value)
	    {
		    // Example: with ContextMap mapping "ex" to "base/", "ex:Item" becomes "base/Item".
		    // Only the first colon splits, and unknown prefixes or an empty map return the value
		    // unchanged.
		    if (manifest.ContextMap.Count > 0 && value != null && value.Contains(":"))
		    {
			    var colonIndex = value.IndexOf(":");
			    var prefix = value.Substring(0, colonIndex);
			    var rest = value.Substring(colonIndex + 1);
			    if (manifest.ContextMap.ContainsKey(prefix))
				    return manifest.ContextMap[prefix] + rest;
		    }

		    return value;
	    }
    }
}
