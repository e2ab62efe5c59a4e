/*
 * Converts DataTable rows into entity lists using the same property-to-column name matching as the
 * reader mapping, with DataReaderExtensions.AdaptType doing the value conversion. Validation is
 * handed in full to a specification object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using WorkStation.Frameworks.Core.Data.DataTableValidate;

namespace WorkStation.Frameworks.Core.Data.Extensions
{
    /// <summary>
    /// DataTable扩展方法
    /// </summary>
    public static class DataTableExtensions
    {
        public static List<TEntity> ToList<TEntity>(this DataTable sTable)
        {
            List<TEntity> ls = new List<TEntity>();

            foreach (DataRow row in sTable.Rows)
            {
                TEntity entity = Activator.CreateInstance<TEntity>();
                var properties = entity.GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {

                    // Equals here is an ordinal, case-sensitive name match, and properties with no
                    // matching column keep their default values.
                    if (sTable.Columns.Cast<DataColumn>().SingleOrDefault(v => v.ColumnName.Equals(property.Name)) != null)
                    {
                        var value = row[property.Name];
                        // The Nullable, DBNull and enum handling is the same as for reader-based
                        // mapping.
                        value = DataReaderExtensions.AdaptType(value, property.PropertyType);
                        property.SetValue(entity, value, null);
                    }
                }
                ls.Add(entity);

            }

            return ls;
        }


        /// <summary>
        /// The table is passed to the specification unchanged and its result list is returned as
        /// is.
        /// </summary>
        public static List<DataTableValidate.ValidateResult> Validate(this DataTable table, IValidateSpecification spec)
        {
            return spec.Validate(table);
        }
    }



}
