/*
 * Checks that a table has no column outside an expected list of names.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    public class DataTableFormatRule : TableRuleBase
    {
        public List<string> Columns { set; get; }

        public DataTableFormatRule(List<string> columns)
        {
            this.Columns = columns;
        }

        public override ValidateResult Execute(DataTable table)
        {
            ValidateResult rt = new ValidateResult { IsSuccess = true };

            List<DataColumn> results = table.Columns.Cast<DataColumn>().ToList();

            foreach(DataColumn column in results)
            {
                // Names must match exactly, case included. Listed columns that are absent from the
                // table are not checked, so a table with only some of the names passes, and so
                // does a table with no columns.
                if(Columns.Where(v=>column.ColumnName.Equals(v)).Count()==0)
                {
                    rt.IsSuccess = false;
                    rt.Msg = "数据表格式不正确";
                    break;
                }
            }

            return rt;
        }
    }
}
