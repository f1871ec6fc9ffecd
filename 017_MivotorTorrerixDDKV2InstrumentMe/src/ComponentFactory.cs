/*
 * Creates DDK editor-component wrappers for host components and keeps them in a cache keyed by the
 * host object id. Each host object therefore has at most one wrapper for each factory.
 */
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	internal class ComponentFactory
	{
		private Dictionary<int, EditorComponent> m_CachedComponents;
		private EditMethod m_EditMethod;
		private ChromatographySystem m_System;

		internal ChromatographySystem System
		{
			get
			{
				return m_System;
			}
			set
			{
				m_System = value;
			}
		}

		internal EditMethod EditMethod
		{
			get
			{
				return m_EditMethod;
			}
		}

		internal ComponentFactory(EditMethod editMethod)
		{
			m_CachedComponents = new Dictionary<int, EditorComponent>();
			m_EditMethod = editMethod;
		}

		internal EditorComponent GetComponent(Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorComponent coComponent)
		{
			EditorComponent editorComponent;
			// Example: the first call for a host object with ObjectId 7 creates and stores a
			// wrapper. A later call for any object with id 7 returns that stored wrapper. This
			// class never removes cache entries.
			if (m_CachedComponents.TryGetValue(coComponent.ObjectId, out editorComponent))
			{
				return editorComponent;
			}
			editorComponent = new EditorComponent(this, coComponent);
			m_CachedComponents.Add(coComponent.ObjectId, editorComponent);
			return editorComponent;
		}
	}
}
