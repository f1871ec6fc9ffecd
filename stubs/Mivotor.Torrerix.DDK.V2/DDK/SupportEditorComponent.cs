// Stand-in for the DDK V2 interface of a control or helper bound to the method through an editor component.
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor
{
    /// <summary>A control bound to the method through an editor component.</summary>
    public interface ISupportEditorComponent
    {
        IEditorComponent EditorComponent { get; }
    }
}
