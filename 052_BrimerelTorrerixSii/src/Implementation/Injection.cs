using System;
using System.Collections.Generic;
using log4net;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;

namespace Brimerel.Torrerix.Sii.Implementation
{
	internal class Injection : ISiiInjection
	{
		/// <summary>
		/// Entries from this class are written under the InjectionControl logger name, not under
		/// Injection.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof (InjectionControl));
		private readonly Boolean m_DefaultUsed;

		private readonly MethodCacheItem m_MethodCacheItem;
		private readonly IInstrument m_SdkInstrument;

		#region ctor



		public Injection(ValueUnitPair volume, String position, SiiInjectionType type, MethodCacheItem methodCacheItem, IInstrument sdkInstrument,  Object tag, Boolean defaultUsed)
		{
			Volume = volume;
			Position = position;
			Type = type;
			m_MethodCacheItem = methodCacheItem;
			m_SdkInstrument = sdkInstrument;
			// A new injection always starts Idle. Id stays null until internal code assigns it.
			Status = SiiInjectionStatus.Idle;
			Tag = tag;
			m_DefaultUsed = defaultUsed;
		}


		#endregion //  ctor


		#region public properties

		/// <summary> Gets a unique identifier for the injection </summary>
		public String Id { get; internal set; }

		/// <summary> Gets a value that indicates the injection volume </summary>
		public ValueUnitPair Volume { get; private set; }

		/// <summary> Gets a value that indicates the injection position </summary>
		public String Position { get; private set; }

		/// <summary> Gets the associated method name </summary>
		public String MethodName
		{
			get { return m_MethodCacheItem.MethodName; }
		}
		/// <summary>
		/// Returns the SII method properties.
		/// </summary>
		/// <returns>
		/// The method properties. Throws if no instrument is connected or the method is empty.
		/// </returns>
		public ISiiMethodProperties GetMethodProperties()
		{
			try
			{
				// The cached value does not need the instrument, but a connected instrument is
				// still required before the properties are returned.
				if (m_SdkInstrument == null)
				{
					s_Logger.Error(@"Get GetMethodProperties failed: No instrument connected");
					throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
				}
				var retVal = m_MethodCacheItem.SiiMethodProperties;
				if (retVal == null)
				{
					throw new SiiControlException(Resource.ERR_EmptyMethod);
				}
				return retVal;
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e); // log fatal because methods should always be able to read their SII method properties
				// The plain rethrow keeps the original stack trace. A missing instrument is
				// therefore logged twice, once as Error and once as Fatal.
				throw;
			}
		}

		/// <summary>
		/// Returns if the method for this injection, is compatible with SII logic, or if one
		/// or more commands need to be removed/replaced by the user.
		/// Should be called after AddInjection so the instrument can use the method 
		/// for compatibility check.
		/// </summary>
		public Boolean IsMethodCompatible
		{
			get
			{
				var invalidSteps = this.GetIncompatibleMethodSteps();
				// This throws whenever the lookup throws, which is when no instrument is connected
				// or the method is empty. Only a null or empty list counts as compatible.
				return invalidSteps == null || invalidSteps.Count == 0;
			}
		}

		/// <summary>
		/// Returns the step descriptions of all lines that need to be removed/replaced 
		/// to make the method compatible with Injection.InstrumentInjectionUri.
		/// Note that if the method is one of the standard SII ones and the inlected method
		/// is derived or is a symlink the numbers may be wrong if a steps was UNDONE in the 
		/// original method(it really should not)
		/// </summary>
		public List<IStep> GetIncompatibleMethodSteps()
		{
			try
			{
				// The same precondition applies as in GetMethodProperties. A null step list is
				// reported as an empty method.
				if (m_SdkInstrument == null)
				{
					s_Logger.Error(@"Get GetIncompatibleMethodLines failed: No instrument connected");
					throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
				}
				var retVal = m_MethodCacheItem.IncompatibleMethodSteps;
				if (retVal == null)
				{
					throw new SiiControlException(Resource.ERR_EmptyMethod);
				}
				return retVal;
			}
			catch (Exception e)
			{
				s_Logger.Fatal(e); // log fatal because methods should always be able to read their incompatible method steps
				throw;
			}
		}

		/// <summary> Gets a value that indicates the current injection status </summary>
		public SiiInjectionStatus Status { get; internal set; }
		
		/// <summary> Gets a value that indicates the injection type </summary>
		public SiiInjectionType Type { get; private set; }

		/// <summary> Gets a value that can be used to save additional application-specific data </summary>
		public Object Tag { get; private set; }
		#endregion

		#region internal properties

		internal Uri InstrumentInjectionUri { get; set; }
		#endregion

		#region public methods
		public override String ToString()
		{
			// A COM object prints only its runtime type name, so Tag is left out for COM objects
			// as well as for null.
			if ((Tag == null) || (Tag.GetType().FullName == @"System.__ComObject"))
			{
				// The line break splits the log entry before Id.
				return String.Format(@"injection with Position = {0}, Volume = {1}, Type = {2}, Status = {3}, " + Environment.NewLine + @"Id = {4}, MethodName = {5}, Defaults = {6}",
					Position, Volume, Type, Status, Id, MethodName, m_DefaultUsed);
			}
			return String.Format(@"injection with Position = {0}, Volume = {1}, Type = {2}, Status = {3}, " + Environment.NewLine + @"Id = {4}, MethodName = {5}, Defaults = {6}, Tag = {7}",
				Position, Volume, Type, Status, Id, MethodName, m_DefaultUsed, Tag);
		}
		#endregion
	}
}
