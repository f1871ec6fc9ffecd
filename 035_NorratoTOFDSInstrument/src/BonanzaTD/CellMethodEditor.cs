/*
 * Holds the editing state for one cell's method: parameter names, input and output event lists, a
 * configuration, a formula string and the current XML state node. Triggers are read from and
 * written to the shared ModeData instance, keyed by the current state node. Each trigger save then
 * raises a static change event. CurrentState should be set before trigger calls, because it
 * decides whether node triggers or global triggers are affected.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class CellMethodEditor : IMethodEditor
    {
        #region Public member variables

        /// <summary>
        /// Static, so one subscription hears changes from every editor instance.
        /// </summary>
        public static event EventHandler FunctionDataChangedEvent;
        
        #endregion

        #region Private member variables

        private List<string> m_ParameterNames;
        private List<string> m_InputEvents;
        private List<string> m_OutputEvents;
        private BonanzaConfiguration m_Configuration;
        private XmlNode m_CurrentState;
        private string m_Formula;
        private string m_OptionsBase;
         
        #endregion

        #region Constructors

        /// <summary>
        /// The lists start empty rather than null, so callers can add to them right away.
        /// </summary>
        public CellMethodEditor()
        {
            m_ParameterNames = new List<string>();
            m_InputEvents = new List<string>();
            m_OutputEvents = new List<string>();
        }

        #endregion

        #region Protected methods

        protected static void RaiseFunctionDataChangedEvent(object _sender, EventArgs _args)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null invocation.
            EventHandler handler = FunctionDataChangedEvent;
            if (handler != null)
            {
                handler(_sender, _args);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Read again from ModeData each time, so it reflects the latest saved triggers for the
        /// current node.
        /// </summary>
        public virtual List<TriggerDefinition> AllTriggers { get { return ModeData.Instance.GetTriggerDefinitions(m_CurrentState); } }

        public virtual BonanzaConfiguration Configuration
        {
            get { return m_Configuration;  }
            set { m_Configuration = value; }
        }

        public virtual List<string> ParameterNames
        {
            get { return m_ParameterNames;  }
            set { m_ParameterNames = value; }
        }

        public virtual List<string> InputEvents
        {
            get { return m_InputEvents;  }
            set { m_InputEvents = value; }
        }

        public virtual List<string> OutputEvents
        {
            get { return m_OutputEvents;  }
            set { m_OutputEvents = value; }
        }

        public virtual XmlNode CurrentState
        {
            get { return m_CurrentState;  }
            set { m_CurrentState = value; }
        }

        public virtual void SaveFormula(Object _objKey, string _formula)
        {
            m_Formula = _formula;
        }

        public virtual void SaveTriggers(Object _objKey, List <TriggerDefinition> _listTriggers)
        {
            // Other keys are ignored, so no triggers change and no event fires.
            if (FormulaKey.IsTriggers(_objKey))
            {
                if (m_CurrentState != null)
                {
                    // Clearing first means triggers left out of the new list are dropped, so the
                    // list fully replaces the old set.
                    ModeData.Instance.ClearTriggers(m_CurrentState);
                    foreach (TriggerDefinition _trig in _listTriggers)
                    {
                        ModeData.Instance.UpdateTriggerNode(m_CurrentState, _trig.Name, _trig.Formula, _trig.Actions);
                    }
                    RaiseFunctionDataChangedEvent(this, null);
                }
                else  // global triggers
                {
                    // With no current node, the whole list becomes the global triggers.
                    ModeData.Instance.GlobalTriggers = _listTriggers;
                    RaiseFunctionDataChangedEvent(this, null);
                }
            }
        }

        public string Formula
        {
            get { return m_Formula; }
            set { m_Formula = value; }
        }
        #endregion
    }
}
