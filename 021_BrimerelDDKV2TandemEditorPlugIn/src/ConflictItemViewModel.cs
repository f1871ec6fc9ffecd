/*
 * Holds one conflict entry as a module name and a description text.
 */
namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
    class ConflictItemViewModel
    {
        public string ModuleName
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
    }
}
