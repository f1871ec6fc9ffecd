/*
 * Error kinds for data operations; None is 0, the default value.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public enum OperationResultErrorType
    {
        None,
        DuplicateName,
        OldVersion,
        NotFound,
        AlreadyAssigned,
        Other,
        ObjectInUse
    }
}
