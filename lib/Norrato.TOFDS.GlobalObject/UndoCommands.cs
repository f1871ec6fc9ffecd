namespace Norrato.TOFDS.GlobalObject.Resource
{
    /// <summary>
    /// One change recorded in an undo event.
    /// </summary>
    public interface IUndoRedoCommand { }
}
