/*
 * Exposes the host's collection of editor components as DDK components, converting in both
 * directions. Add and Remove pass the underlying host component of each wrapper to the host
 * collection. The indexer and the enumerator map each host component back through the shared
 * ComponentFactory, which caches wrappers by object id, so the same host object always comes back
 * as the same wrapper. The two Add overloads that take a symbol first ask the parent component to
 * create the new component and then add it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DDKSymbols = Mivotor.Torrerix.DDK.V2.Symbols;
using DDKSymbolsClient = Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Wraps the host enumerator and converts each element lazily when Current is read. MoveNext,
	/// Reset and Dispose go straight to the host enumerator.
	/// </summary>
	internal struct ComponentCollectionEnumarator : IEnumerator<IEditorComponent>, IDisposable, IEnumerator
	{
		private ComponentFactory m_Factory;
		private IEnumerator<Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent> m_CoEnumerator;

		public IEditorComponent Current
		{
			get
			{
				// Each read goes through the factory cache, so reading Current twice gives the
				// same wrapper instance and creates no second object.
				return m_Factory.GetComponent(m_CoEnumerator.Current);
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		internal ComponentCollectionEnumarator(
			ComponentFactory factory,
			IEnumerator<Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent> coEnumerator)
		{
			m_Factory = factory;
			m_CoEnumerator = coEnumerator;
		}

		public void Dispose()
		{
			m_CoEnumerator.Dispose();
		}

		public bool MoveNext()
		{
			return m_CoEnumerator.MoveNext();
		}

		public void Reset()
		{
			m_CoEnumerator.Reset();
		}
	}

	internal class ComponentCollection : IComponentCollection, IEnumerable<IEditorComponent>, IEnumerable
	{
		private Mivotor.Torrerix.InstrumentMethod.Interfaces.IComponentCollection m_CoCollection;

		private ComponentFactory m_Factory;

		private EditorComponent m_ParentComponent;

		internal ComponentCollection(EditorComponent parentComponent, ComponentFactory factory, Mivotor.Torrerix.InstrumentMethod.Interfaces.IComponentCollection coCollection)
		{
			m_ParentComponent = parentComponent;
			m_Factory = factory;
			m_CoCollection = coCollection;
		}

		public void Add(IEditorComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			// The component must be an EditorComponent. For any other IEditorComponent the as-cast
			// yields null and reading CoComponent throws a NullReferenceException.
			m_CoCollection.Add((component as EditorComponent).CoComponent);
		}

		public IEditorComponent Add(DDKSymbolsClient.ISymbol symbol, string name)
		{
			if (symbol == null)
			{
				throw new ArgumentNullException("symbol");
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// The parent component creates the component, and it reaches the host collection only
			// through the Add call below. The caller gets back the same wrapper that was added.
			var component = m_ParentComponent.CreateComponent(symbol, name);
			Add(component);
			return component;
		}

		public IEditorComponent Add(DDKSymbolsClient.ISymbol symbol)
		{
			if (symbol == null)
			{
				throw new ArgumentNullException("symbol");
			}
			var component = m_ParentComponent.CreateComponent(symbol);
			Add(component);
			return component;
		}

		public void Remove(IEditorComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			m_CoCollection.Remove((component as EditorComponent).CoComponent);
		}

		public IEditorComponent this[string name]
		{
			get
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				// The host does the lookup by name. Its result goes through the factory, which
				// reuses a cached wrapper when it has one.
				var componentCo = m_CoCollection[name];
				return m_Factory.GetComponent(componentCo);
			}
		}

		public IEnumerator<IEditorComponent> GetEnumerator()
		{
			return new ComponentCollectionEnumarator(m_Factory, m_CoCollection.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
