using System;
using System.Linq;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Implements IStage, represents a stage within a method. 
	/// </summary>
    internal class Stage : IStage
	{
		private IStageNode m_CoNode;

        private EditMethod m_EditMethod;
		private TimeStepCollection m_TimeSteps;
        #region Constructors

		/// <summary>
		/// Creates a Stage using the underlying native Method and the underlying native node
		/// which is of type IStageNode.
		/// </summary>
		/// <param name="editMethod">Method object with which this object is associated</param>
		/// <param name="node">The underlying native node of type IStageNode</param>

		internal Stage(EditMethod editMethod, IStageNode node)
		{
			// The stage registers itself in the edit method's dispose list. Because Dispose runs
			// its cleanup once, a direct Dispose call as well does no harm.
			m_EditMethod = editMethod;
			m_CoNode = node;
			m_TimeSteps = new TimeStepCollection(m_EditMethod, this);

			// don't forget to dispose!
			m_EditMethod.ObjectsToDispose.Add(this);
		}
		#endregion

		#region IStage members

		/// <summary>
		/// For converion purposes, retrieves the native node associated with this instance
		/// </summary>
		internal IStageNode CoNode
		{
			get
			{
				return m_CoNode;
			}
		}
			/// <summary>
		/// Creates the steps of the time step collection of this stage.
		/// </summary>
		internal void CreateSteps()
		{
            // Step building is left to this call and happens on the time step collection.
            m_TimeSteps.CreateSteps();
		}

		/**
		 * representation name of node. 
		 */
		public string Name
		{
			get
			{
				return m_CoNode.Definition.Name;
			}
		}
		/**
		 * displayed name of node
		 */
        public string DisplayName
        {
            get { return m_CoNode.Definition.DisplayName; }
        }

		/**
		 * Stage object encapsulates time steps.  Accessor method to the time steps within stage.
		 */
		public ITimeStepCollection TimeSteps
		{
			get { return m_TimeSteps; }
		}

		/// <summary>
		/// Retrieves a boolean value representing if this stage is not a timetable section.
		/// </summary>
		public bool HasFixedZeroDuration
		{
			get
			{
				// A stage that is not a timetable section reports a fixed zero duration.
				return !m_CoNode.Definition.IsTimeTableSection;		
			}
		}

		/// <summary>
		/// For time row (where the stage is time based), the Time property corresponds to the actual
		/// absolute time while for the duration row, the Time property corresonds to the duration (which is
		/// relative). Some of the stages, such as time control stage have a fixed duration.
		/// </summary>
        public MethodTime Duration
		{
			get
			{
		        // Converted from the host value on every read; nothing is cached.
		        return TypeConversionHelper.GetDdkMethodTime( m_CoNode.Duration );			
			}
		}

/// <summary>
		/// Retrieves or sets the Time property for this stage as a MethodTime.
		/// </summary>
		public MethodTime Time
		{
			get
			{
				return TypeConversionHelper.GetDdkMethodTime( m_CoNode.Time );
			}
			set
			{
                // The DDK time is converted to the host time type before it is stored on the node.
                var ticks = TypeConversionHelper.GetHostMethodTime( value );
                m_CoNode.Time = ticks;
			}
		}

        #endregion
		/**
		 * Retrieves string representation of this time step.
		 */
		public override string ToString()
		{
			// Count() enumerates the time steps on each call.
			return string.Format("Stage Name={0},TimeSteps={1}",Name, m_TimeSteps.Count());
		}
		#region IDisposable Members
		/// <summary>
		/// Releases unmanaged resources
		/// </summary>
        public void Dispose()
        {
            // The lock and the flag make Dispose run once, so disposal through ObjectsToDispose
            // and a direct call do not dispose the time steps twice.
            lock ( this )
			{
				if( !m_Disposed )
				{
					m_TimeSteps.Dispose();
					m_Disposed = true;
#pragma warning disable 219
					GC.SuppressFinalize( this );
#pragma warning restore 219
				}
			}
		}
		private bool m_Disposed; 
		#endregion
	}
}
