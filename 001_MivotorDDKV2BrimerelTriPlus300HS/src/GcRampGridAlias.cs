// PlugIn names the ramp types as GcRampGrid.X while importing only the Grid namespace; the DDK's
// GcRampGrid namespace is named here once for the whole assembly.
global using GcRampGrid = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
