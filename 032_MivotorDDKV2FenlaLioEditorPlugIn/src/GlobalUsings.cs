// The DDK's pump pages that this plug-in names from the Components namespace.
global using PumpGeneralPage = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.PumpGeneralPage;
global using PumpGradientPage = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.PumpGradientPage;
