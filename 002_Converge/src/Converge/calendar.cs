/*
 * Returns every date of a given month, stepping a day at a time until the month number changes.
 */
using System;
using System.Collections.Generic;

namespace converge {
  public class calendar {
    public calendar() {
    }
  
    public static List<DateTime> GetDates(int year, int month) {
      List<DateTime> dates = new List<DateTime>();
      for (DateTime date = new DateTime(year, month, 1); date.Month == month; date = date.AddDays(1))
         dates.Add(date);
      return dates;
    }
  
  }
}
