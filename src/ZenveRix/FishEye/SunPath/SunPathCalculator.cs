using System;
using System.Collections.Generic;

namespace ZenveRix.FishEye.SunPath {
  /// <summary>
  /// The sun's direction for the sun map, from NOAA's fractional-year formulas for the declination
  /// and the equation of time. Directions are unit vectors in model axes: x east, y north, z up.
  /// Latitude and longitude are in degrees, longitude east positive; time type 0 is true, 1 average
  /// solar time.
  /// </summary>
  static class SunPathCalculator {
    /// <summary>
    /// The hour marks of a date: whole hours 0..23 of the time type at which the sun is above the
    /// horizon, each with the sun's direction.
    /// </summary>
    public static SortedDictionary<int, double[]> HourMarks(DateTime date, double latitude, double longitude, int timeType) {
      var marks=new SortedDictionary<int, double[]>();
      for (int hour=0;hour<24;hour++) {
        double[] direction=Direction(date,latitude,longitude,hour,timeType);
        if (direction[2]>0) {
          marks.Add(hour,direction);
        }
      }
      return marks;
    }
    /// <summary>
    /// The sun's direction at the given hours of the date's local solar time. Average time h is true
    /// time h + EoT/60; the instant, UTC h - longitude/15 for average time, is found for true time
    /// by iterating over the equation of time.
    /// </summary>
    public static double[] Direction(DateTime date, double latitude, double longitude, double hours, int timeType) {
      bool average=timeType==1;
      double eot=0;
      double utcHours=hours-longitude/15;
      for (int i=0;i<3;i++) {
        utcHours=hours-longitude/15-(average ? 0 : eot/60);
        eot=EquationOfTime(date,utcHours);
      }
      double trueHours=average ? hours+eot/60 : hours;
      double declination=Declination(date,utcHours);
      double hourAngle=(trueHours-12)*15*Math.PI/180;
      double phi=latitude*Math.PI/180;
      return new[] {
        -Math.Cos(declination)*Math.Sin(hourAngle),
        Math.Cos(phi)*Math.Sin(declination)-Math.Sin(phi)*Math.Cos(declination)*Math.Cos(hourAngle),
        Math.Sin(phi)*Math.Sin(declination)+Math.Cos(phi)*Math.Cos(declination)*Math.Cos(hourAngle)
      };
    }
    /// <summary>
    /// Minutes by which true solar time is ahead of mean solar time, at utcHours (may run outside
    /// 0..24) of the date in UTC.
    /// </summary>
    public static double EquationOfTime(DateTime date, double utcHours) {
      double g=FractionalYear(date,utcHours);
      return 229.18*(0.000075+0.001868*Math.Cos(g)-0.032077*Math.Sin(g)-0.014615*Math.Cos(2*g)-0.040849*Math.Sin(2*g));
    }
    /// <summary>
    /// Radians.
    /// </summary>
    static double Declination(DateTime date, double utcHours) {
      double g=FractionalYear(date,utcHours);
      return 0.006918-0.399912*Math.Cos(g)+0.070257*Math.Sin(g)-0.006758*Math.Cos(2*g)+0.000907*Math.Sin(2*g)
        -0.002697*Math.Cos(3*g)+0.00148*Math.Sin(3*g);
    }
    static double FractionalYear(DateTime date, double utcHours) {
      int days=DateTime.IsLeapYear(date.Year) ? 366 : 365;
      return 2*Math.PI/days*(date.DayOfYear-1+(utcHours-12)/24);
    }
  }
}
