/*
 * Exposes the host's ready-for-inject devices through the synchronized-collection base. That base
 * is given the host collection and a factory that wraps host devices. Both Add overloads unwrap
 * the DDK arguments and have the host create the device. They then hand the new host object to the
 * base Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;
using DDKSymbolsClient = Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class ReadyForInjectDeviceCollection : SynchronizedCollection<Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice, IReadyForInjectDevice>, IReadyForInjectDeviceCollection, IEnumerable<IReadyForInjectDevice>, IEnumerable
	{
		private EditMethod m_EditMethod;
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDeviceCollection m_CoWaitForInjectDeviceCollection;

		public ReadyForInjectDeviceCollection(EditMethod editMethod, Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDeviceCollection coWaitForInjectDeviceCollection, ObjectFactory<Mivotor.Torrerix.InstrumentMethod.Interfaces.IReadyForInjectDevice, IReadyForInjectDevice> objectFactory)
			: base(coWaitForInjectDeviceCollection, objectFactory)
		{
			m_EditMethod = editMethod;
			m_CoWaitForInjectDeviceCollection = coWaitForInjectDeviceCollection;
		}

		public IReadyForInjectDevice Add(DDKSymbolsClient.ISymbol deviceSymbol, IEditorComponent component)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			var coEditorComponent = (component as EditorComponent).CoComponent;
			// The symbol must be the Symbol implementation and the component must be an
			// EditorComponent. Otherwise a cast yields null and the property access throws.
			var coSymbol = (deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
			var coWaitForReadyDevice = m_CoWaitForInjectDeviceCollection.CreateReadyForInjectDevice(coSymbol, coEditorComponent);
			// The result is whatever the base Add returns for the new host device. The host
			// collection itself only creates it here.
			return base.Add(coWaitForReadyDevice);
		}

		public IReadyForInjectDevice Add(DDKSymbolsClient.ISymbol deviceSymbol)
		{
			if (deviceSymbol == null)
			{
				throw new ArgumentNullException("deviceSymbol");
			}
			var coSymbol = (deviceSymbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
			var coWaitForReadyDevice = m_CoWaitForInjectDeviceCollection.CreateReadyForInjectDevice(coSymbol);
			return base.Add(coWaitForReadyDevice);
		}
	}
}
