/*
 * Maps the rows of an IDataReader onto new entity objects by matching each public property name to
 * a column name. HasColumn checks the name against the reader's schema table, and ToList2 calls
 * Read until it returns false, which consumes the reader. Each matched value passes through
 * AdaptType, which handles Nullable<T> and enums and otherwise falls back to Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;

namespace WorkStation.Frameworks.Core.Data.Extensions
{
    public static class DataReaderExtensions
    {
        public static bool HasColumn(this IDataReader reader, string columnName)
        {
            // Single quotes in the name are doubled so they can't end the DataTable.Select filter
            // string early. The schema table is fetched again on every call, so ToList2 queries it
            // once per property per row.
            if (reader.GetSchemaTable().Select(string.Format("ColumnName='{0}'", columnName == null ? null : columnName.Replace("'", "''"))).Count() == 0)
            {
                return false;
            }
            return true;
        }

        public static List<TEntity> ToList2<TEntity>(this IDataReader reader)
        {            
            List<TEntity> ls = new List<TEntity>();
            while (reader.Read())
            {
                // Activator.CreateInstance<TEntity> needs a public parameterless constructor and
                // creates a fresh entity for each row.
                TEntity entity = Activator.CreateInstance<TEntity>();
                var properties = entity.GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    if (HasColumn(reader,property.Name))
                    {
                        // Indexing the reader by name reads that column from the row Read just
                        // advanced to.
                        property.SetValue(entity, AdaptType(reader[property.Name], property.PropertyType), null);
                    }                    
                }
                ls.Add(entity);                                    
            }
            return ls;
        }


        public static object AdaptType(object value, Type propertyType)
        {
            // For a Nullable<int> property, a null or DBNull value returns null at once. Any other
            // value continues below with the type replaced by int.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                if (value == null || value == DBNull.Value)
                {
                    return null;
                }

                NullableConverter nullableConverter = new NullableConverter(propertyType);
                propertyType = nullableConverter.UnderlyingType;
            }

            if (propertyType.IsEnum)
            {
                // Enum.ToObject takes the numeric value, so 2 in the column becomes the enum
                // member whose value is 2.
                return Enum.ToObject(propertyType, value);
            }

            // Convert.ChangeType needs the value to implement IConvertible unless it already has
            // the target type.
            return Convert.ChangeType(value, propertyType);

        }


        
    }
}
