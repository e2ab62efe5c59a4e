/*
 * Table rule that fails with a fixed message when the table has no rows.
 */
using System.Data;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    public class EmptyDataTableRule : TableRuleBase 
    {
        public override ValidateResult Execute(DataTable table)
        {
            ValidateResult rt = new ValidateResult { IsSuccess = true }; 
            
            // A table with columns but zero rows fails.
            if (table.Rows==null || table.Rows.Count==0)
            {
                rt.IsSuccess = false;
                rt.Msg = "数据表中没有数据";
            }

            return rt;
        }
    }
}
