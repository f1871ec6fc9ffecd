using System;
using CmHelpers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using CmHelpers.Language;
using CmHelpers.STF;
using Mivotor.Torrerix.LoggingUtilities;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000MessagesXml;
using Mivotor.Pump4000ErrorCodes;
using Torrerix.Threading;

namespace Mivotor.Pump4000Driver
{
    // Specialization for parameter: MaxFlowRamp
    internal class Pump4000_ParameterMaxFlowRamp : Pump4000_ParameterDouble
    {
        double m_quantum;

        public Pump4000_ParameterMaxFlowRamp(IDDK cmDDK, IDevice parentDevice, string name, string helpString, 
            double min, double max, int digits, string unit, double offset, double factor, Type enumType) :
            base(cmDDK, parentDevice, name, helpString, min, max, digits, unit, offset, factor, enumType)
        {
            // Any unit other than mL/min is given the µL/min step.
            if (unit.CompareTo(UnitConversionEx.PhysUnitLatin(UnitConversion.PhysUnitEnum.MilliLiterPerMin)) == 0)
            {
                m_quantum = 0.0024; // Smallest settable value in mL/min
            }
            else
            {
                m_quantum = 2.4;    // Smallest settable value in µL/min
            }
        }

        public override void OnSetDoubleParameter(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs dArgs = args as SetDoublePropertyEventArgs;
            SetDoublePropertyEventArgs argsTemp = dArgs;
            if (dArgs != null)
            {
                if (dArgs.NewValue != null)
                {
                    // The entered value is checked before any substitution, so the warning
                    // compares what was entered with what the pump receives.
                    CheckForValidValue(dArgs.NewValue.Value);

                    // Special: A small value that would be rounded to 0 is replaced by the smallest settable value.
                    if (dArgs.NewValue.Value <= m_quantum / 2 && dArgs.NewValue.Value > 0.0001)
                    {
                        // RunContext and RetentionTime are carried over, so a timed program step
                        // still applies at its time. For example, 0.001 mL/min is sent as 0.0024.
                        argsTemp = new SetDoublePropertyEventArgs(Property, m_quantum, dArgs.RunContext, dArgs.RetentionTime);
                    }
                }
            }

            base.OnSetDoubleParameter(argsTemp);
        }

        protected override void CheckForValidValue(double newVal)
        {
            // Without rounding, no check is made and no warning is raised.
            if (!UseRounding)
            {
                return;
            }

            // Rounds to the nearest hardware step by adding 0.5 before truncating. For example,
            // with Factor 100 and Offset 0, an entry of 0.127 gives 13, which is read back as
            // 0.13.
            int intValHW = (int)(0.5 + Factor * (newVal + Offset));
            double newValHW = (double)intValHW / Factor - Offset;

            // This mirrors the substitution in OnSetDoubleParameter, so the warning is based on
            // the value actually sent.
            if ((newValHW < 0.0001) && newVal > 0.0001)
            {
                // Special: Value of 0 not possible, 
                //  new value is used if it is close to the minimum
                newValHW = m_quantum;
            }

            // Because torrerix fs resolution is ~1%, there is no need to warn for lowest digit
            double digitsWarning = Math.Pow(10, -Convert.ToDouble(Property.DataType.Digits));
            // The threshold is three units of the last digit, halved. With 2 digits, a difference
            // must reach 0.015 to warn; with 0 digits, the threshold stays at 0.5.
            if (digitsWarning < 1)
            {
                digitsWarning *= 3;
            }

            if (Math.Abs(Math.Round(newValHW, Property.DataType.Digits) - Math.Round(newVal, Property.DataType.Digits)) >= digitsWarning / 2)
            {
                // Audit warning that the entered value could not be set exactly in pump in hardware
                string format = "{0:f" + Property.DataType.Digits.ToString() + "}";
                // The resource text receives the format strings themselves. The result is a second
                // format string whose {0} and {1} take the entered value and the hardware value.
                string transitionalMessage = string.Format(Pump4000Driver.Properties.Resources.Warn_Cant_set_Value_Exactly_F, format, SymbolName, "{1:f" + Property.DataType.Digits.ToString() + "}");
                string warning = string.Format(transitionalMessage, newVal, newValHW);
                this.Property.Device.AuditMessage(AuditLevel.Warning, warning);
            }
        }
    }
}
