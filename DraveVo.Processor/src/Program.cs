namespace DraveVo.Processor
{
  /// <summary>
  /// Names the processor's logger.
  /// </summary>
  internal static class Program
  {
  }
}
