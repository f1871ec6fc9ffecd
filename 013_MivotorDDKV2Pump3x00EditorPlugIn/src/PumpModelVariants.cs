/*
 * Lists pump model kinds as int enum values.
 */
namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
    enum PumpModelVariants : int
    {
     /// <summary>
     /// Zero, the enum's default.
     /// </summary>
     Unknown,
     Isocratic, 
     LowPressureGradient,
     HighPressureGradient,
     DualGradientPump,
     DualPump                
    }
}
