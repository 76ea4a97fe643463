/*
 * Derives the day, month and year order from a culture's short date pattern and writes dates as
 * numbers in that order. The constructor computes the three indices, Parts and an internal
 * composite format once; ToString and ShortDatePattern only fill that format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Tallerel
{
  /// <summary>
  /// Provides date format utilities that helps converting a System.Date 
  /// to its string value using a particular culture.
  /// </summary>
  public class DateFormatInfo
  {
    private readonly ReadOnlyCollection<DatePart> _parts;
    private readonly string _format;
    private readonly int _indexOfDay;
    private readonly int _indexOfMonth;
    private readonly int _indexOfYear;

    public IEnumerable<DatePart> Parts
    {
      get { return this._parts; }
    }

    public int IndexOfDay
    {
      get { return this._indexOfDay; }
    }

    public int IndexOfMonth
    {
      get { return this._indexOfMonth; }
    }

    public int IndexOfYear
    {
      get { return this._indexOfYear; }
    }

    public string ShortDatePattern
    {
      get { return string.Format(this._format, "dd", "MM", "yyyy"); }
    }

    public DateFormatInfo(DateTimeFormatInfo format)
    {
      if (format == null)
      {
        throw new ArgumentNullException(nameof(format));
      }

      // Example: pattern M/d/yyyy with separator / gives pieces M, d and yyyy, whose first letters
      // are M, D and Y, so month is index 0, day 1 and year 2. Only the first three pieces are
      // read. Fewer than three pieces throws IndexOutOfRangeException, and a blank piece leaves a
      // null slot.
      string[] identifiers = format.ShortDatePattern.Split(new[] {format.DateSeparator[0]});
      var indices = new string[3];
      for (int i = 0; i < 3; i++)
      {
        if (identifiers[i].Trim().Length > 0)
        {
          indices[i] = identifiers[i].Trim()[0].ToString().ToUpper();
        }
      }

      _indexOfDay = Array.IndexOf(indices, "D");
      _indexOfMonth = Array.IndexOf(indices, "M");
      _indexOfYear = Array.IndexOf(indices, "Y");

      // A missing, repeated or unknown letter leaves at least one of the three letters unfound, so
      // the pattern is rejected.
      if (_indexOfDay < 0
          || _indexOfMonth < 0
          || _indexOfYear < 0)
      {
        throw new FormatException("Unsupported date format was supplied: " + format.ShortDatePattern);
      }

      var result = new DatePart[3];
      result[_indexOfDay] = DatePart.Day;
      result[_indexOfMonth] = DatePart.Month;
      result[_indexOfYear] = DatePart.Year;

      _parts = new ReadOnlyCollection<DatePart>(result);

      var formatArray = new string[3];
      formatArray[_indexOfDay] = "{0}";
      formatArray[_indexOfMonth] = "{1}";
      formatArray[_indexOfYear] = "{2}";
      // For the example this gives {1}-{0}-{2}, so ShortDatePattern is MM-dd-yyyy, and Default
      // writes day 7 of month 3 as 3-7- followed by the year, all unpadded.
      _format = string.Join("-", formatArray);
    }

    public string ToString(Date value, DateFormatting formatting = DateFormatting.Default)
    {
      return ToString(value.ToDateTime(), formatting);
    }

    public string ToString(DateTime value, DateFormatting formatting = DateFormatting.Default)
    {
      switch (formatting)
      {
        case DateFormatting.Default:
        {
          return string.Format(this._format, value.Day, value.Month, value.Year);
        }
        case DateFormatting.Shortened:
        {
          // Year always comes last here wherever the culture puts it; only day and month swap,
          // giving 3/7- and the year for the example.
          bool dayBeforeMonth = this.IndexOfDay < this.IndexOfMonth;
          int first = dayBeforeMonth ? value.Day : value.Month;
          int second = dayBeforeMonth ? value.Month : value.Day;
          return first.ToString() + "/" + second.ToString() + "-" + value.Year.ToString();
        }
        default:
        {
          throw new ArgumentOutOfRangeException(nameof(formatting), formatting.ToString());
        }
      }
    }
  }
}
