using System;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// Tells the values that evaluate to themselves.
    /// </summary>
    static class LispPrimitives
    {
        /// <summary>
        /// Null, booleans, characters, strings and numbers are primitive.
        /// </summary>
        public static bool IsPrimitive(object value)
        {
            if (value == null || value is string || value is bool || value is char)
                return true;

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
