using System.Runtime.Serialization;
using System.Reflection;
using System;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    /// <summary>
    /// Used to bind a specific DataSet object. The need is that each of these objects is uniq within the <see cref="DataPackage"/> and the binder is 
    /// placed between the receiving of the first data set within a <see cref="DataPackage"/> and the deserialization. The binder is used to manage which type of an data set is expected.
    /// </summary>
    public class Binder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Resolves only when an assembly with the same simple name (the text before the first
        /// comma) is already loaded in the AppDomain. Otherwise it returns null. The full
        /// assemblyName is still passed to Type.GetType.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = null;

            string[] tempstr = assemblyName.Split(',');
            string assembly_name = tempstr[0];
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly loadedassembly in assemblies)
            {
                string[] lstr = loadedassembly.FullName.Split(',');
                if (assembly_name == lstr[0])
                {
                    // The following line of code returns the type.
                    typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                    break;
                }
            }

            return typeToDeserialize;
        }
    }
}
