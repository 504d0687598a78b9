using System;

namespace ITraveller.Utils
{
   /// <summary>
   /// Time conversion helpers.
   /// </summary>
   public class Converters
    {
        /// <summary>
        /// Convert Unix timestamp to .NET datetime
        /// </summary>
      public static DateTime ConvertFromUnixTimestamp(double timestamp)
      {
          // Unix time counts from midnight on this origin in UTC. The result has
          // DateTimeKind.Unspecified, so treating it as local time shifts it by the zone offset.
          var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
          // 86400 gives one day past the origin, and negative values give times before it.
          // Fractional seconds are kept to the millisecond, and results outside the DateTime range
          // throw.
          return origin.AddSeconds(timestamp);
      }
    }
}
