/*
 * Row rule that checks that each named column converts to TDataType through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate.Rules
{
    public class DataTypeRule<TDataType> :RowRuleBase
    {
        public List<string> Columns { get; set; }

        public DataTypeRule(List<string> columns)
        {
            this.Columns = columns;
        }

        public override ValidateResult Execute(DataRow row,int line)
        {
            ValidateResult rt = new ValidateResult { IsSuccess = true };

            if (Columns != null)
            {
                foreach (string column in Columns)
                {
                    try
                    {
                        // Converts with the current culture; for example, with int as TDataType,
                        // "12" passes while "1.5" or an empty DBNull cell fails.
                        Convert.ChangeType(row[column], typeof(TDataType));
                    }
                    catch (Exception)
                    {
                        // Any exception counts as a failure, including one for a missing column;
                        // each failing column overwrites Msg, so only the last one is reported.
                        rt.IsSuccess = false;
                        rt.Msg = string.Format("第{0}行的【{1}】列的数据必须为{2}型", line,column, typeof(TDataType).Name);
                    }
                }
            }
            
            return rt;
        }
    }
}
