/*
 * Fails a table when any two rows share the same trimmed text in one column.
 */
using System.Data;
using System.Linq;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    public class CellDataRepeatRule : TableRuleBase
    {
        public string Column { get; set; }

        public CellDataRepeatRule(string columnName)
        {
            this.Column = columnName;
        }

        public override ValidateResult Execute(DataTable table)
        {
            ValidateResult rt = new ValidateResult { IsSuccess = true };

            var groupby = from DataRow v in table.Rows
                          group v by v[Column].ToString().Trim();

            foreach(var rows in groupby)
            {
                // A single duplicate group is enough to fail, and the message names the column,
                // not the values.
                if(rows.Count()>1)
                {
                    rt.IsSuccess = false;
                    rt.Msg = string.Format("【{0}】列有重复值。", Column);
                }
            }

            return rt;
        }
    }
}
