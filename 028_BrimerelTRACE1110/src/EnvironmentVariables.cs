using System.Collections.Generic;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// This is the class for an environment variable
    /// </summary>
    internal class EnvironmentVariables
    {
        /// <summary>
        /// Dictionary for the environment variables
        /// </summary>
        private readonly Dictionary<string, double> m_Variables;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EnvironmentVariables()
        {
            // Keys use the default comparer and are case-sensitive, so "Temp" and "temp" are
            // separate entries.
            m_Variables = new Dictionary<string, double>();
        }

        /// <summary>
        /// Get the value from the environment variable (=dictionary
        /// </summary>
        /// <param name="key">The key of the entry</param>
        /// <returns>the value of the asked entry </returns>
        public double GetValue(string key)
        {
            // Set it to an invalid value
            double returnValue = -1;
            
            // Initialized?
            if (m_Variables != null && m_Variables.ContainsKey(key))
            {
                // Entry exists - return it
                returnValue = m_Variables[key];
            }
            // A missing key yields -1, the same as a stored -1. Use ContainsKey to tell them
            // apart.
            return returnValue;
        }

        /// <summary>
        /// Set a value in the environment (dictionary)
        /// </summary>
        /// <param name="key">Ke</param>
        /// <param name="value">the value for key</param>
        public void SetValue(string key, double value)
        {
            if (m_Variables != null)
            {
                // Adds the key or overwrites its value. A null key throws ArgumentNullException.
                m_Variables[key] = value;
            }
        }

        /// <summary>
        /// Is the key already set in the Dictionary?
        /// </summary>
        /// <param name="key">The key that is asked for</param>
        /// <returns>True; if it is already existing</returns>
        public bool ContainsKey(string key)
        {
            return (m_Variables != null && m_Variables.ContainsKey(key));
        }
    }
}
