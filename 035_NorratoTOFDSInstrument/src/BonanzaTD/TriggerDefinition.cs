using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Class that represents a trigger defined in an XML trigger file.
	/// </summary>
	public class TriggerDefinition
	{
        /// <summary>
        /// Name of the trigger defined in the XML trigger file.
        /// </summary>
        public string Name;
        /// <summary>
        /// Trigger formula read from the trigger file.
        /// </summary>
        public string Formula;
        /// <summary>Trigger action list.</summary>
        public List<string> Actions;
		/// <summary>
		/// Construct a trigger definition using a copy of another definition.
		/// </summary>
		/// <param name="tdCopy">Trigger definition to copy.</param>
		public TriggerDefinition( TriggerDefinition tdCopy )
		{
			string			sAction = null;

			Name = tdCopy.Name;
			Formula = tdCopy.Formula;
			// A new list is built so the copy does not share its Actions list with tdCopy. The
			// strings themselves are immutable, so sharing them is harmless. A null tdCopy or
			// tdCopy.Actions throws.
			Actions = new List<string>( tdCopy.Actions.Count );
			foreach( string action in tdCopy.Actions )
			{
				sAction = action;
				Actions.Add( sAction );
			}
		}

		/// <summary>
		/// XML node constructor.
		/// </summary>
		/// <param name="nodeXml">XML node containing trigger definition.</param>
		public TriggerDefinition( XmlNode nodeXml )
		{
			XmlNode			nodeData = null;
			int				iAction = 0;
			XmlNodeList		nodesActions = null;

			// Get the data we need
			nodeData = nodeXml.Attributes.GetNamedItem( "name" );
			// A missing name attribute leaves Name null. A node without attributes, such as a text
			// node, throws on the Attributes access.
			if ( nodeData != null )
			{
				Name = nodeData.Value;
			}
			// Only the first Formula child is read, and InnerText joins all of its nested text.
			// With no Formula child, Formula stays null.
			nodeData = nodeXml.SelectSingleNode( "Formula" );
			if ( nodeData != null )
			{
				Formula = nodeData.InnerText;
			}
			// Actions keep document order. With no Action children the list is empty, never null.
			nodesActions = nodeXml.SelectNodes( "Action" );
			Actions = new List<string>( nodesActions.Count );
			for ( iAction = 0; iAction < nodesActions.Count; iAction++ )
			{
				Actions.Add( nodesActions[ iAction ].InnerText );
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TriggerDefinition()
		{
			Actions = new List<string>();
		}

	}
}
