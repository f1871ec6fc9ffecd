// Stand-in for the Torrerix DDK (V1), configuration side: the interface of a driver's configuration
// plug-in. The server configuration program creates the class marked [DriverID] that implements it,
// sets Configuration, calls ShowConfigurationDialog and reads Configuration and ConfigurationReport back.
namespace Mivotor.Torrerix.DDK
{
    public interface IConfigurationPlugin
    {
        /// <summary>The driver configuration (XML text) that the dialog edits.</summary>
        string Configuration { get; set; }

        /// <summary>A readable report of the configuration, shown by the configuration program.</summary>
        string ConfigurationReport { get; }

        /// <summary>Shows the dialog modally; true when the user accepted the changes.</summary>
        bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange);
    }
}
