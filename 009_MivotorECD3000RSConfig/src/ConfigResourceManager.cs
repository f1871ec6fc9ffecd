/*
 * Looks up strings by name in the assembly's embedded Properties.Resources table, using one
 * ResourceManager built once in the static constructor.
 */
using System.Resources;
using System.Reflection;

namespace Mivotor.ECD3000RS.Config
{
	internal class ConfigResourceManager
	{
		private static readonly ResourceManager m_ResourceManager;

		static ConfigResourceManager ()
		{
			 m_ResourceManager = new ResourceManager ("Mivotor.ECD3000RS.Config.Properties.Resources", Assembly.GetExecutingAssembly ());
		}

		public static string GetString (string inputString)
		{
			return m_ResourceManager.GetString (inputString);
		}
	}
}
