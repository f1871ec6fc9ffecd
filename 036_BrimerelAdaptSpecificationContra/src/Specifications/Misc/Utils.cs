/*
 * Shared helpers that specification classes use for action checks and display names.
 */
using System;

namespace Brimerel.Adapt.Specification.Contracts.Specifications.Misc
{
    public static class Utils
    {
        public static string ValidateAction(ActionCategory actionCategory, string label, string message, string id, string objType)
        {
            string result = null;
            // Only actionability levels 1C and 1S need both fields. Each missing field appends a
            // line ending in "\n", and null is returned when nothing is missing.
            if (actionCategory == ActionCategory.AdaptT_Actionability1C || 
                actionCategory == ActionCategory.AdaptT_Actionability1S)
            {
                if (string.IsNullOrEmpty(label))
                {
                    result += "label is required for id=" + id + " type=" + objType + " but missing.\n";
                }
                if (string.IsNullOrEmpty(message))
                {
                    result += "message is required for id=" + id + " type=" + objType + " but missing.\n";
                }
            }

            return result;
        }

        public static string GetTypeName(string type)
        {
            if (!string.IsNullOrEmpty(type))
            {
                // Spec change - added the "owl:" | "cmd:" | "adapt:"
                int last = type.IndexOf(":");
                // Cuts at the first colon, then removes every "Specification", e.g.
                // "adapt:UsageSpecification" becomes "Usage". Null or empty input is returned as
                // is.
                if (last != -1)
                {
                    type = type.Substring(last +1);
                }

                if (type.Contains("Specification"))
                {
                    type = type.Replace("Specification", "");
                }
            }
            return type;

        }

    }
}
