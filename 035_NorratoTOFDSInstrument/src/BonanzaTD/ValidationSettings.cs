/*
 * Pairs a formula string with a message; both are public and set by the constructor.
 */
using System;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
  public class ValidationSettings
  {
    public String sFormula;
    public String sMessage;

    public ValidationSettings(String sFx, String sMsg)
    {
      sFormula = sFx;
      sMessage = sMsg;
    }
  }
}
