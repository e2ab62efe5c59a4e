/*
 * Adds get-or-create access to a value in a DataContext.
 */
using System;

namespace WorkStation.Frameworks.Core.Contexts
{
    public static class DataContextExtensions
    {
        public static T GetValueWithFactory<T>(this DataContext obj,string key, Func<T> valueFactory)
            where T : class
        {
            if(obj==null)
            {
                throw new ArgumentNullException("obj");
            }
            T value = obj.GetValue<T>(key,default(T));
            // A stored null counts as missing, so the factory runs again on each call until it
            // returns non-null, and its result is stored even when it is null.
            if(value==null)
            {
                value = valueFactory();
                obj.SetValue(key,value);
        }
            return value;
        }   
    }
}
