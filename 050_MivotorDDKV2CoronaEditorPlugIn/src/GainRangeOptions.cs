namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  /// <summary>
  /// The gain ranges of a source detector's DAC output, by the raw value its GainRange property holds
  /// (the full-scale current of the range).
  /// </summary>
  internal enum GainRangeOptions
  {
    Max5 = 9,
    Max10 = 10,
    Max20 = 11,
    Max50 = 12,
    Max100 = 13,
    Max200 = 14,
    Max500 = 15,
    Max1000 = 16,
    Max2000 = 17,
  }
}
