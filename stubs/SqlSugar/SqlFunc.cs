// Stand-in for SqlSugar's SqlFunc (the SqlSugar ORM package is not served here): only the members
// the program calls, outside of any query.
using System.Globalization;

namespace SqlSugar
{
    public class SqlFunc
    {
        /// <summary>
        /// The value as a double, or 0 when its text is not a number.
        /// </summary>
        public static double ToDouble(object value)
        {
            return double.TryParse(value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }
    }
}
