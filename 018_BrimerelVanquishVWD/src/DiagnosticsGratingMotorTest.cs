/*
 * Defines the Grating Motor diagnostics test: it creates the device properties that hold the
 * test's limits and results, and it turns the test's failure bitmask into readable text. The
 * constructor hands the test name to DiagnosticsBase, prepares the property list and then calls
 * Create. CreateTestSpecificProperties follows one pattern for each property: create it, reset it
 * with Update(null), bind it to a slot of a firmware diagnostics token, set its audit level and
 * add it to _testSpecificProperties. The Limits token feeds three properties (slots 0 to 2) and
 * the Result token feeds five (slots 0 to 4).
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Fw;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;

using Brimerel.Vanquish.VWD.Modules;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
  /// <summary>
  /// This class represents the test data produced in the Grating Motor Test
  /// </summary>
  internal class DiagnosticsGratingMotorTest : DiagnosticsBase
  {
    /// <summary>
    /// The name of the test ('Grating_Motor') used to compose the names of the diagnostics properties.
    /// </summary>
    internal const string TestNameInPropertyName = "Grating_Motor";

    /// <summary>
    /// The name of the test as defined in the VWD Fw (see FwToken.h). The value is case sensitive.
    /// </summary>
    internal const string TestNameFWToken = "Grating";

    /// <summary>
    /// The limits are measured in steps * 10
    /// </summary>
    private const int stepScaling = 10;

    /// <summary>
    /// Audit level assigned to all test-specific properties.
    /// </summary>
    private const AuditLevel testPropertyAuditLevel = unchecked((AuditLevel)(-48));

    /// <summary>
    /// Test-specific property; Allowed range: 0 ... MaxInt32
    /// </summary>
    private IIntProperty m_prop_Limits_Sensor;

    /// <summary>
    /// Test-specific property; Allowed range: 0 ... MaxInt32
    /// </summary>
    private IIntProperty m_prop_Result_Sensor;

    /// <summary>
    /// Test-specific property; Allowed range: 0.0 ... MaxDouble
    /// </summary>
    private IDoubleProperty m_prop_ZeroOrder;

    /// <summary>
    /// Test-specific property; Allowed range: 0.0 ... MaxDouble
    /// </summary>
    private IDoubleProperty m_prop_DAlpha;

    /// <summary>
    /// Test-specific property; Allowed range: -100000.0 ... 100000.0
    /// </summary>
    private IDoubleProperty m_prop_ZeroOrder_Ref;
    /// <summary>
    /// Test-specific property; Allowed range: -100000.0 ... 100000.0
    /// </summary>
    private IDoubleProperty m_prop_ZeroOrder_Meas;

    /// <summary>
    /// Test-specific property; Allowed range: -100000.0 ... 100000.0
    /// </summary>
    private IDoubleProperty m_prop_DAlpha_Ref;

    /// <summary>
    /// Test-specific property; Allowed range: -100000.0 ... 100000.0
    /// </summary>
    private IDoubleProperty m_prop_DAlpha_Meas;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticsGratingMotorTest" /> class.
    /// </summary>
    /// <param name="ddk">DDK object.</param>
    /// <param name="module">Module object.</param>
    public DiagnosticsGratingMotorTest(IDDK ddk, ModuleDiagnosticsDevice module)
        : base(ddk, module, TestNameInPropertyName)
    {
      // The list is allocated before Create runs because CreateTestSpecificProperties adds every
      // property to it; a null list there would throw on the first Add.
      _testSpecificProperties = new List<IProperty>();
      // Create is only called after the base constructor has stored ddk, module and the test name
      // that the property setup relies on.
      Create();
    }

    /// <summary>
    /// Interpret the device specific failure mask bit field.
    /// </summary>
    /// <param name="failureMask">Numeric field with the failure bit mask (device specific).</param>
    /// <returns>Interpreted bit field as string value.</returns>
    protected override string FailedReasonBitFieldInterpretation(int? failureMask)
    {
      // Starting from an empty string means a mask with no known bit set returns empty text rather
      // than null.
      var ret = string.Empty;

      // Because failureMask is nullable, a null mask makes every masked value null, so each
      // comparison is false and the method returns an empty string.
      if ((failureMask & 0x1) == 0x1)
      {
        ret += Properties.Resources.res_GratingZeroPositionSensor;
      }
      if ((failureMask & 0x2) == 0x2)
      {
        ret += Properties.Resources.res_GratingZeroOrderRef;
      }
      if ((failureMask & 4) == 4)
      {
        ret += Properties.Resources.res_Grating_ZeroOrderMeas;
      }
      if ((failureMask & 8) == 8)
      {
        ret += Properties.Resources.res_GratingDAlphaRef;
      }
      if ((failureMask & 0x10) == 0x10)
      {
        ret += Properties.Resources.res_GratingDAlphaMeas;
      }

      // Bits 0x1 to 0x10 are specific to this test, while bits 0x1000000 to 0x40000000 are general
      // failure reasons; bits 0x20 to 0x800000 and the sign bit add no text. The texts are joined
      // in bit order, so a mask of 0x3 yields the zero position sensor text followed by the zero
      // order reference text.
      if ((failureMask & 0x1000000) == 0x1000000)
      {
        ret += Properties.Resources.res_Dark_Signal;
      }
      if ((failureMask & 0x2000000) == 0x2000000)
      {
        ret += Properties.Resources.res_Lamp_Failure;
      }
      if ((failureMask & 0x4000000) == 0x4000000)
      {
        ret += Properties.Resources.res_General_Hardware_Failure;
      }
      if ((failureMask & 0x8000000) == 0x8000000)
      {
        ret += Properties.Resources.res_Shutter_Failure;
      }
      if ((failureMask & 0x10000000) == 0x10000000)
      {
        ret += Properties.Resources.res_Grating_Failure;
      }
      if ((failureMask & 0x20000000) == 0x20000000)
      {
        ret += Properties.Resources.res_Flow_Cell_Removal_Failure;
      }
      if ((failureMask & 0x40000000) == 0x40000000)
      {
        ret += Properties.Resources.res_Time_out;
      }

      // The guard keeps Remove from getting a negative start index when no bit matched.
      if (ret.Length > 0)
      {
        // Drops the last two characters of the joined texts. For mask 0x3, this trims the end of
        // the zero order reference text, which is the last text appended.
        ret = ret.Remove(ret.Length - 2, 2);
      }
      return ret;
    }

    /// <summary>
    /// Create test-specific properties for this test.
    /// </summary>
    protected override void CreateTestSpecificProperties()
    {
      //--- limits ---
      var intType = DDK.CreateInt(0, int.MaxValue);
      // The two integer properties share intType (0 to int.MaxValue) and are bound without a
      // scaling argument, unlike the double properties below.
      m_prop_Limits_Sensor = Device.CreateProperty("Grating_Motor_Test_Limits_Sensor", Properties.Resources.hid_Grating_Sensor, intType); // unit = -
      m_prop_Limits_Sensor.Update(null);
      // Slot 0 of the Diagnostics_Grating_Limits token; the double properties below use slots 1
      // and 2 of the same token, so these indices must match the firmware's field order.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Limits_Sensor),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Limits"],
                                         0, true);
      // The audit level is set after the symbol is attached and uses the shared constant, so all
      // eight properties in this test are audited alike.
      m_prop_Limits_Sensor.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_Limits_Sensor);

      m_prop_Result_Sensor = Device.CreateProperty("Grating_Motor_Test_Result_Sensor", Properties.Resources.hid_Grating_Result_Sensor, intType); // unit = -
      m_prop_Result_Sensor.Update(null);
      // Slot 0 of the Diagnostics_Grating_Result token; the four reference and measured properties
      // below use slots 1 to 4 of the same token.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Result_Sensor),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                                         0, true);
      m_prop_Result_Sensor.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_Result_Sensor);

      // doubleType allows 0.0 up to double.MaxValue and is shared by the ZeroOrder and DAlpha
      // limit properties.
      var doubleType = DDK.CreateDouble(0.0, double.MaxValue, 1); // unit = -

      m_prop_ZeroOrder = Device.CreateProperty("Grating_Motor_Test_Limits_ZeroOrder", Properties.Resources.hid_Grating_ZeroOrder, doubleType);
      m_prop_ZeroOrder.Update(null);
      // Slot 1 of the Limits token. stepScaling (10) is passed because the firmware reports these
      // limits in steps multiplied by ten.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_ZeroOrder),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Limits"],
                                         1,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_ZeroOrder.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_ZeroOrder);

      m_prop_DAlpha = Device.CreateProperty("Grating_Motor_Test_Limits_DAlpha", Properties.Resources.hid_Grating_DAlpha, doubleType);
      m_prop_DAlpha.Update(null);
      // Slot 2 of the Limits token, using the same scaling as ZeroOrder.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_DAlpha),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Limits"],
                                         2,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_DAlpha.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_DAlpha);

      // The reference and measured values can be negative, so they use a signed range of ±100000.0
      // instead of doubleType. All four result properties share this range.
      var doubleTypeRef = DDK.CreateDouble(-100000.0, 100000.0, 1); // unit = -

      m_prop_ZeroOrder_Ref = Device.CreateProperty("Grating_Motor_Test_ZeroOrder_Ref", Properties.Resources.hid_Grating_ZeroOrder_Ref, doubleTypeRef);
      m_prop_ZeroOrder_Ref.Update(null);
      // Result slot 1; the slots run ZeroOrder_Ref, ZeroOrder_Meas, DAlpha_Ref, DAlpha_Meas for 1
      // to 4, so swapping any index would show a value under the wrong property.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_ZeroOrder_Ref),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                                         1,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_ZeroOrder_Ref.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_ZeroOrder_Ref);

      m_prop_ZeroOrder_Meas = Device.CreateProperty("Grating_Motor_Test_ZeroOrder_Meas", Properties.Resources.hid_Grating_ZeroOrder_Meas, doubleTypeRef);
      m_prop_ZeroOrder_Meas.Update(null);
      // Result slot 2, with the same step scaling as the other double properties.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_ZeroOrder_Meas),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                                         2,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_ZeroOrder_Meas.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_ZeroOrder_Meas);

      m_prop_DAlpha_Ref = Device.CreateProperty("Grating_Motor_Test_DAlpha_Ref", Properties.Resources.hid_Grating_DAlpha_Ref, doubleTypeRef);
      m_prop_DAlpha_Ref.Update(null);
      // Result slot 3.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_DAlpha_Ref),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                                         3,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_DAlpha_Ref.AuditLevel = testPropertyAuditLevel;
      _testSpecificProperties.Add(m_prop_DAlpha_Ref);

      m_prop_DAlpha_Meas = Device.CreateProperty("Grating_Motor_Test_DAlpha_Meas", Properties.Resources.hid_Grating_DAlpha_Meas, doubleTypeRef);
      m_prop_DAlpha_Meas.Update(null);
      // Result slot 4, the last field this test reads from the Result token.
      Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_DAlpha_Meas),
                                         FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                                         4,
                                         true,
                                         false,
                                         stepScaling);
      m_prop_DAlpha_Meas.AuditLevel = testPropertyAuditLevel;
      // After this line the list holds all eight properties in the order they were created.
      _testSpecificProperties.Add(m_prop_DAlpha_Meas);
    }
  }
}
