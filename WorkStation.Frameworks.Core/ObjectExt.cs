/*
 * Converts an object to T by trying, in order, a direct cast, enum parsing from its string form,
 * Convert.ChangeType when both types are IConvertible, and then the TypeDescriptor converters of
 * the source and of the target. If none applies it throws. The overloads add a default value and
 * optional suppression of exceptions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

public static class ObjectExt
{

    /// <summary>
    /// GetInterface looks the interface up by this full name.
    /// </summary>
    static string typeIConvertibleFullName = typeof(IConvertible).FullName;

    public static T ConvertTo<T>(this object obj)
    {
        // A null obj throws ArgumentNullException here.
        return ConvertTo<T>(obj, default(T));
    }

    public static T ConvertTo<T>(this object obj, T defaultValue)
    {
        if (obj != null)
        {
            if (obj is T)
            {
                return (T)obj;
            }
            var type = obj.GetType();
            var targetType = typeof(T);

            if (targetType.IsEnum)
            {
                // Parsing ignores case and also accepts numeric strings, so "red" and "2" both
                // resolve.
                return (T)Enum.Parse(targetType, obj.ToString(), true);
            }

            if (type.GetInterface(typeIConvertibleFullName) != null && targetType.GetInterface(typeIConvertibleFullName) != null)
            {
                // Handles conversions such as "42" to int. A value that can't be parsed throws
                // FormatException.
                return (T)Convert.ChangeType(obj, targetType);
            }

            // The source's converter is asked first, and the target type's converter is the
            // fallback.
            var converter = TypeDescriptor.GetConverter(obj);
            if (converter != null && converter.CanConvertTo(targetType))
            {
                return (T)converter.ConvertTo(obj, targetType);
            }

            converter = TypeDescriptor.GetConverter(targetType);
            if (converter != null && converter.CanConvertFrom(type))
            {
                return (T)converter.ConvertFrom(obj);
            }

            throw new ApplicationException("convert error.");
        }
        else
        {
            throw new ArgumentNullException("obj");
        }
    }

    public static T ConvertTo<T>(this object obj, T defaultValue, bool ignoreException)
    {
        T result;
        // When ignoreException is true, any failure, including a null obj, yields defaultValue.
        // Otherwise exceptions propagate.
        if (ignoreException)
        {
            try
            {
                result = obj.ConvertTo<T>(defaultValue);
            }
            catch
            {
                result = defaultValue;
            }
        }
        else
        {
            return obj.ConvertTo<T>(defaultValue);
        }
        return result;
    }
}
