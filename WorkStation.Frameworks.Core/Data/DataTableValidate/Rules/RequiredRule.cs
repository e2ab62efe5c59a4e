/*
 * Row rule that fails when one named column is empty.
 */
using System.Data;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    public class RequiredRule : RowRuleBase
    {
        public RequiredRule(string columnName)
        {
            this.ColumnName = columnName;
        }

        public string ColumnName { get; set; }

        public override ValidateResult Execute(DataRow row,int line)
        {
            ValidateResult rt = new ValidateResult() { IsSuccess = true };

            object item = row[ColumnName];

            // Empty cells hold DBNull, whose ToString is "", so they fail; a cell of spaces
            // passes, because only empty text is rejected, not blank text.
            if(item==null || string.IsNullOrEmpty(item.ToString()))
            {
                rt.IsSuccess = false;
                rt.Msg = string.Format("第{0}行【{1}】列不能为空",line, ColumnName);
            }
            
            return rt;
        }
    }
}
