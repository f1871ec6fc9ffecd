/*
 * Holds one method-transfer action, made of a source model number, an action type and optional
 * string parameters, and turns it into display text. Both constructors set every property once.
 * Description then picks a resource format string by action type and fills it from the first
 * parameter. Any type without a case gets an empty string.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.DDK.V2.Corona.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
    internal class MethodTransferAction : IMethodTransferAction
    {
        #region Public Properties

        /// <summary>
        /// The model name which transferred the Action.
        /// </summary>
        public String SourceModelNo
        {
            get;
            // The setters are private, so these values change only inside the constructors.
            private set;
        }

        /// <summary>
        /// Type for the Transfer Action
        /// </summary>
        public MethodTransferActionTypes ActionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Parameters which may be used by the action.
        /// </summary>
        public String[] Parameters
        {
            get;
            private set;
        }

        #endregion

        #region ctor's
        /// <summary>
        /// No Parameters in general.
        /// </summary>
        internal MethodTransferAction(String sourceModelNo, MethodTransferActionTypes type)
        {
            SourceModelNo = sourceModelNo;
            ActionType = type;
            // Actions built with this constructor have null Parameters, so they suit only action
            // types that Description handles through the default case.
            Parameters = null;
        }

        /// <summary>
        /// With Parameters
        /// </summary>
        internal MethodTransferAction(String sourceModelNo, MethodTransferActionTypes type, params String[] parameter)
        {
            SourceModelNo = sourceModelNo;
            ActionType = type;
            // When no arguments follow type, C# passes an empty array here, not null.
            Parameters = parameter;
        }
        #endregion

        /// <summary>
        /// Descriptive string for the GUI to display.
        /// </summary>
        #region IMethodTransferAction Members

        public string Description
        {
            get
            {
                string description = string.Empty;

                // Each listed case reads Parameters[0], so an action of those types needs at least
                // one parameter.
                switch (this.ActionType)
                {
                    case MethodTransferActionTypes.SettingEvaporatorTemperatureNominal:
                        description = string.Format(Resources.MethodTransferActionSettingEvaporator_TemperatureNominal, this.Parameters[0]);
                        break;

                    case MethodTransferActionTypes.SettingGasRegPressureNominal:
                        description = string.Format(Resources.MethodTransferActionSettingGasRegPressureNominal, this.Parameters[0]);
                        break;

                    case MethodTransferActionTypes.SettingDataCollectionRate:
                        description = string.Format(Resources.MethodTransferActionSettingData_Collection_Rate, this.Parameters[0]);
                        break;

                    case MethodTransferActionTypes.SettingGainRange:
                        description = string.Format(Resources.MethodTransferActionSettingGainRange, this.Parameters[0]);
                        break;

                    case MethodTransferActionTypes.SettingGasRegMode:
                        // A first parameter of "0" gives "Analytical"; any other value, such as
                        // "1", gives "MicroLC".
                        description = string.Format(Resources.MethodTransferActionSettingGasRegMode, (this.Parameters[0] == "0" ? "Analytical" : "MicroLC"));
                        break;

                  // Types without a case fall through here and keep the empty description.
                  default:
                      break;
                }

                return description;
            }
        }

        #endregion
    }
}
