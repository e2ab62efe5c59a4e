/*
 * Declares a contract that holds a list of rules and checks a DataTable against them, returning a
 * list of results.
 */
using System.Data;
using System.Collections.Generic;
using WorkStation.Frameworks.Core.Data.DataTableValidate.Rules;

namespace WorkStation.Frameworks.Core.Data.DataTableValidate
{
    public interface IValidateSpecification
    {
        List<IRule> Rules { get; set; }

        List<ValidateResult> Validate(DataTable table);
    }
}
