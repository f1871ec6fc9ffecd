using System;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
	/// <summary>
	/// Provides queries about property values inside the method
	/// </summary>
    internal class MethodQueries : IMethodQueries
    {
        /// <summary>
        /// ctor 
        /// </summary>
        /// <param name="editMethod">Method with which this object is associated with</param>
        public MethodQueries(EditMethod editMethod)
        {
            // The host method is captured once here. Most queries use this instance; GetMaxValue
            // also reads the method again through m_EditMethod.
            m_Method = editMethod.CoEditMethod.Method;
            m_EditMethod = editMethod;
        }

        /// <summary>
        /// Gets the value of the specified property if is held constant in the method
        /// during the specfied time range
        /// </summary>
        /// <param name="property">
        /// Property whose value to retrieve
        /// </param>
        /// <param name="begin">
        /// Beginning of the time range to search within
        /// </param>
        /// <param name="end">
        /// End of the time range to search within
        /// </param>
        /// <returns>Returns the value of the specified property if it is held constant in the method,
        /// otherwise returns null
        /// </returns>
        public double? GetConstantValue(INumericProperty property, MethodTime begin, MethodTime end)
        {
            // DDK times are converted to host times before the host range is built.
            var hostBegin = TypeConversionHelper.GetHostMethodTime(begin);
            var hostEnd = TypeConversionHelper.GetHostMethodTime(end);
            // The property must be a DDK Symbol wrapping a host numeric property. Any other
            // implementation gives null from the as-cast.
            var coProperty = (property as Symbol).CoSymbol as Common.Symbols.Interfaces.INumericProperty;

            double? result;
            // The host reports success through its return value. On false, result is ignored and
            // null is returned, meaning the value is not constant over the range.
            if (InstrumentMethod.Interfaces.MethodQueries.GetConstantValue(m_Method, coProperty,
                                               new Common.DataTypes.MethodTimeRange(hostBegin, hostEnd), out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Calculates property value in the method by doing linear interpolation
        /// at the specified time
        /// </summary>
        /// <param name="property">
        /// Property whose value to retrieve
        /// </param>
        /// <param name="time">time at which to perform the interpolation</param>
        /// <param name="discontinuityHandling">policy to use for time points which exhibit discontinuity</param>
        /// <returns>Returns the calculated interpolated property value</returns>
        public double? GetLinearInterpolatedValueAt(INumericProperty property, MethodTime time,
                                                    DiscontinuityHandling discontinuityHandling)
        {
            // The same Symbol precondition applies. discontinuityHandling is passed through
            // unchanged, and the host result, which may be null, is returned as is.
            Common.DataTypes.MethodTime hostTime = TypeConversionHelper.GetHostMethodTime(time);
            var coProperty = (property as Symbol).CoSymbol as Common.Symbols.Interfaces.INumericProperty;
            return InstrumentMethod.Interfaces.MethodQueries.GetLinearInterpolatedValueAt(m_Method, coProperty, hostTime, discontinuityHandling);
        }

        /// <summary>
        /// Determines if all non-zero solvent flows within the method are constant in proportion during the 
        /// specified time range
        /// </summary>
        /// <param name="solvents">
        /// solvents whose proportions to check
        /// </param>
        /// <param name="begin">
        /// Beginning of the time range to search within
        /// </param>
        /// <param name="end">
        /// End of the time range to search within
        /// </param>
        /// <returns>
        /// " True if all solvent proportions in the methods are constant in the specified time range
        /// " False otherwise
        /// </returns>
        public bool IsSolventCompositionIsocratic(ISolventPropertyCollection solvents, MethodTime begin, MethodTime end)
        {
            var hostBegin = TypeConversionHelper.GetHostMethodTime(begin);
            var hostEnd = TypeConversionHelper.GetHostMethodTime(end);
            // solvents must be a SolventPropertyCollection. Otherwise the cast yields null before
            // CoCollection is read.
            var coCollection = (solvents as SolventPropertyCollection).CoCollection;
            return InstrumentMethod.Interfaces.MethodQueries.IsSolventCompositionIsocratic(m_Method, coCollection,
                                                               new Common.DataTypes.MethodTimeRange(hostBegin, hostEnd));
        }

        /// <summary>
        /// Determines whether the specified property has initial steps within the method
        /// </summary>
        /// <param name="symbol">
        /// Symbol (property) whose initial steps to test
        /// </param>
        /// <returns>
        /// " True if the symbol has initial steps within this method
        /// " False otherwise
        /// </returns>
        public bool HasInitialSteps( ISymbol symbol )
        {
            Common.Symbols.Interfaces.ISymbol coSymbol = ( symbol as Symbol ).CoSymbol;
            // The full step time range info is computed for one flag; HasTimedSteps does the same
            // for the other flag.
            return InstrumentMethod.Interfaces.MethodQueries.GetStepTimeRangeInfo(m_Method, coSymbol).HasInitialSteps;
        }

        /// <summary>
        /// Determines whether the specified property has timed steps within the method
        /// </summary>
        /// <param name="symbol">
        /// Symbol (property) whose timetable steps to test
        /// </param>
        /// <returns>
        /// " True if the symbol has timetable steps within this method
        /// " False otherwise
        /// </returns>
        public bool HasTimedSteps( ISymbol symbol )
        {
            Common.Symbols.Interfaces.ISymbol coSymbol = ( symbol as Symbol ).CoSymbol;
            return InstrumentMethod.Interfaces.MethodQueries.GetStepTimeRangeInfo(m_Method, coSymbol).HasTimeTabledSteps;
        }

        /// <summary>
        /// Returns the maximum value that the property has during the method
        /// </summary>
        /// <param name="property">
        /// Property whose value to calculate
        /// </param>
        /// <returns>
        /// " The maximum value that the property has within the method,
        /// " Null if maximum value cannot be found
        /// </returns>
        public double? GetMaxValue( INumericProperty property )
        {
            var coProperty = (property as Symbol).CoSymbol as Common.Symbols.Interfaces.INumericProperty;
            m_EditMethod.CoEditMethod.Method.GetRunTimeInfo();
            return InstrumentMethod.Interfaces.MethodQueries.GetMaxValue(m_Method, coProperty);
        }

        /// <summary>
        /// Removes all pump steps associated with the specified pump from this method
        /// </summary>
        /// <param name="pump">
        /// Pump whose steps to remove
        /// </param>
        public void RemoveAllPumpSteps( IPumpDescription pump )
        {
            // Only null is rejected here. A non-null pump of another IPumpDescription type gives
            // null from the as-cast.
            if ( pump == null )
                throw new ArgumentNullException( "pump" );

            InstrumentMethod.Interfaces.MethodQueries.RemoveAllPumpSteps( m_Method,
                                       ( pump as PumpDescription ).CoPumpDescription,
                                       false );
        }

        /// <summary>
        /// Determines if the specified channel is activated by commands or actual steps within the method
        /// </summary>
        /// <param name="channel">
        /// Channel to test
        /// </param>
        /// <returns>
        /// " True if channel is active
        /// " False otherwise
        /// </returns>
        public bool IsChannelActivated( IChannelDescription channel )
        {
            // channel must be a ChannelDescription wrapping a host channel.
            return InstrumentMethod.Interfaces.MethodQueries.IsChannelActivated(m_Method, ( channel as ChannelDescription ).CoChannelDescription);
        }

        /// <summary>
        /// Gets the time table range of this method
        /// </summary>
        public MethodTimeRange GetMethodRunTime()
        {
            IMethodRuntimeInfo runTimeInfo = m_Method.GetRunTimeInfo();
            // An invalid timetable range yields a default MethodTimeRange instead of an exception.
            if (runTimeInfo.TimeTableRange.Valid)
            {
                // Bounds are copied tick for tick, so the DDK and host times must share the same
                // tick unit.
                return new MethodTimeRange(
                    MethodTime.FromTicks(runTimeInfo.TimeTableRange.From.Ticks),
                    MethodTime.FromTicks(runTimeInfo.TimeTableRange.To.Ticks));
            }
            return new MethodTimeRange();
        }
        private InstrumentMethod.Interfaces.IMethod m_Method;
        private EditMethod m_EditMethod;
    }
}
