/*
 * Attribute for properties that records which Excel column a property corresponds to; it only
 * stores the name given to its constructor.
 */
using System;
using WorkStation.Frameworks.Core.Reflection;

namespace WorkStation.Frameworks.Core.Util
{
    /// <summary>
    /// 属性描述表
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelColumnAttribute : System.Attribute
    {
        /// <summary>
        /// Excel中的列属性名
        /// </summary>
        public string ColumnName { get; set; }

        public ExcelColumnAttribute(string columnName)
        {
            this.ColumnName = columnName;
        }
    }
}
