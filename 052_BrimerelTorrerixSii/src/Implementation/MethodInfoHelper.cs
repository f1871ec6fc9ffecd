using Mivotor.Torrerix.Common.Sii.Tunneling;
using Mivotor.Torrerix.Instruments.Server;
using System;
using System.Reflection;
using Brimerel.Torrerix.Sii.Properties;


namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class MethodInfoHelper
    {
        private readonly MethodInfo[] m_MethodInfos;

        /// <summary>
        /// Any type other than IWcfInstrument throws, so a constructed helper always holds that
        /// interface's methods.
        /// </summary>
        internal MethodInfoHelper(Type type)
        {
            if (type == typeof(IWcfInstrument))
            {
                // GetMethods on an interface returns only its own methods, not those of inherited
                // interfaces.
                m_MethodInfos = type.GetMethods();
            }
            else
            {
                throw new ArgumentException("The only type supported is IWcfInstrument.");
            }
        }

        internal MethodInfo FindMethodInfo(SiiMessage requestMessage)
        {
            if (m_MethodInfos == null)
                return null;
            foreach (MethodInfo methodInfo in m_MethodInfos)
            {
                try
                {
                    // The comparison is case-sensitive. Overloads sharing a name are told apart by
                    // parameter count and types, and the first match in array order wins.
                    if (string.Compare(methodInfo.Name, requestMessage.Name, StringComparison.InvariantCulture) == 0)
                    {
                        ParameterInfo[] parameterInfos = methodInfo.GetParameters();

                        // A method without parameters matches a request whose parameter list is
                        // null or empty.
                        if ((parameterInfos == null || parameterInfos.Length == 0) &&
                            (requestMessage.Parameters == null || requestMessage.Parameters.Count == 0))
                        {
                            return methodInfo;
                        }

                        if (parameterInfos != null && requestMessage.Parameters != null &&
                            parameterInfos.Length == requestMessage.Parameters.Count)
                        {
                            int i = 0;
                            foreach (ParameterInfo parameterInfo in parameterInfos)
                            {
                                // Check types, and accept parameter type, if it is assignable from message parameter type.
                                // (i.e., message parameter type is derived from interface parameter type)
                                // Rare, merely written interfaces will break...
                                // Left check of incompatible parameters like int[] vs. int (as in prev versions).
                                object messageParameter = requestMessage.Parameters[i];
                                // A method parameter of type object accepts any message parameter,
                                // but int[] against int is rejected. A null message parameter
                                // is accepted unless the parameter type is a non-nullable value type.
                                if (messageParameter == null
                                    ? (parameterInfo.ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterInfo.ParameterType) == null)
                                    : !parameterInfo.ParameterType.IsAssignableFrom(messageParameter.GetType()))
                                    throw new Exception(string.Format(Resource.ERR_IncompatibleParameterType, parameterInfo, messageParameter));
                                ++i;
                            }
                            return methodInfo;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while checking a name-matching method ends the whole search.
                    // Later overloads with the same name are not tried.
                    throw new Exception(string.Format(Resource.ERR_MethodCannotBeFound, requestMessage), ex);
                }
            }
            // Null means no method matched by name and parameter count.
            return null;
        }
    }
}
