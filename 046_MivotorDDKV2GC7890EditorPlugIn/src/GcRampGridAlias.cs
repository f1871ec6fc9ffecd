// GcPageFactory names the ramp types as GcRampGrid.X while importing only the Grid namespace; the DDK's
// GcRampGrid namespace is named here once for the whole assembly.
global using GcRampGrid = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
// Likewise ColumnPage names InletType and InletPages names Extensions.IPageHelpSupport without importing their namespaces.
global using InletType = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.InletType;
global using Extensions = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
