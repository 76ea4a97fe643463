/*
 * Exposes the machine's local time zone through TimeZoneInfo.Local.
 */
using System;

namespace Tallerel
{
  public static class TimeZoneInfoHelper
  {
    public static TimeZoneInfo Local
    {
      get { return TimeZoneInfo.Local; }
    }
  }
}
