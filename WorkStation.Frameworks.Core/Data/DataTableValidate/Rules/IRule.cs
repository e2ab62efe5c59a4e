/*
 * Marker interface with two bases: table rules check a whole table, row rules one row and its line
 * number; DefaultValidateSpecification runs only these.
 */
using System.Data;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    /// <summary>
    /// 规则
    /// </summary>
    public interface IRule
    { }
    
    public  abstract class TableRuleBase : IRule
    {
        public abstract ValidateResult Execute(DataTable table);
    }

    public  abstract class RowRuleBase : IRule
    {
        public abstract ValidateResult Execute(DataRow row,int line);
    }
}
