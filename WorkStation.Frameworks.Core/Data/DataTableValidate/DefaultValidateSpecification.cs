/*
 * Runs a list of rules against a DataTable in a fixed order and collects one result for each rule
 * execution, successes included.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WorkStation.Frameworks.Core.Data.DataTableValidate.Rules;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate
{
    public class DefaultValidateSpecification : IValidateSpecification
    {
        public List<IRule> Rules { get; set; }

        public List<ValidateResult>  Validate(DataTable table)
        {
            List<ValidateResult> rt = new List<ValidateResult>();

            if(this.Rules==null)
            {
                return rt;
            }

            // Matches the exact type only; more than one DataTableFormatRule makes SingleOrDefault
            // throw InvalidOperationException.
            var dataformat = this.Rules.SingleOrDefault(v => v.GetType() == typeof(DataTableFormatRule)) as TableRuleBase;

            if(dataformat!=null)
            {
                rt.Add(dataformat.Execute(table));
                // The format result sits at index 0 because the list was empty before it; if it
                // fails, no other rule runs.
                if(!rt[0].IsSuccess)
                {
                    return rt;
                }
            }

            var tablerules = this.Rules.Where(v => v is TableRuleBase && v.GetType()!=typeof(DataTableFormatRule)).ToList();

            foreach(TableRuleBase tablerule in tablerules)
            {
                rt.Add(tablerule.Execute(table));
            }

            int index = 2;

            // With the format rule passing, one other table rule, two row rules and three rows,
            // the list holds 1 + 1 + 6 = 8 results.
            foreach(DataRow row in table.Rows)
            {
                List<IRule> rules = this.Rules.Where(v => v is RowRuleBase).ToList();
                foreach(RowRuleBase irule in rules)
                {
                    rt.Add(irule.Execute(row,index));
                }
                index += 1;
            }
            
            return rt;
        }
    }
}
