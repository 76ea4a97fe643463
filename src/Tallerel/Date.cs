using System;

namespace Tallerel
{
  /// <summary>
  /// A calendar date without a time of day.
  /// </summary>
  [Serializable]
  public struct Date
  {
    private readonly DateTime _value;

    public Date(DateTime value)
    {
      _value = value.Date;
    }

    public DateTime ToDateTime()
    {
      return _value;
    }
  }
}
