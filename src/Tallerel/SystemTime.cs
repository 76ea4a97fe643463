using System;

namespace Tallerel
{
  /// <summary>
  /// The one clock of the library; tests replace UtcNow instead of waiting.
  /// </summary>
  public static class SystemTime
  {
    public static Func<DateTime> UtcNow = () => DateTime.UtcNow;

    public static DateTime DateTimeNow(TimeZoneInfo timeZone)
    {
      return TimeZoneInfo.ConvertTimeFromUtc(UtcNow(), timeZone);
    }
  }
}
