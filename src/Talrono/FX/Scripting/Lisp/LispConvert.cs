/*
 * Converts Lisp values to numbers, booleans and sequences under the interpreter's rules, turning
 * format failures into LispException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Talrono.FX;

namespace Talrono.FX.Scripting.Lisp
{
    public static class LispConvert
    {
        public static double ToDouble(object value)
        {
            // Strings are rejected even when they look numeric. The FormatException is thrown
            // inside the try, so it gets wrapped like any other. Null becomes 0 through Convert,
            // and a non-convertible type throws InvalidCastException unwrapped.
            try
            {
                return
                    value is string ? throw new FormatException("String values cannot be converted to numbers.") :
                    Convert.ToDouble(value, NumberFormatInfo.InvariantInfo);
            }
            catch (FormatException ex)
            {
                throw new LispException("The value has invalid format.", ex);
            }
        }

        /// <summary>
        /// Only null and false are false; 0 and an empty string both count as true.
        /// </summary>
        public static bool ToBoolean(object value) => value != null && (!(value is bool) || (bool)value == true);

        internal static IEnumerable<object> ToSequence(
            object value)
        {
            var sequence = value as IEnumerable<object>;
            if (sequence == null)
                throw new LispException("Lisp expression has invalid format.");
            return sequence;
        }

        /// <summary>
        /// 3.0m returns int 3 while 2.5m stays decimal; a whole value outside the int range makes
        /// the cast throw OverflowException.
        /// </summary>
        public static object Simplify(decimal value)
        {
            var truncated = decimal.Truncate(value);
            if (truncated == value)
                return (int)value;
            else
                return value;
        }
    }
}
