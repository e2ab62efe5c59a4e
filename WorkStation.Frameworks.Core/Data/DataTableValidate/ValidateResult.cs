/*
 * Outcome of one rule run: a pass flag and, on failure, a message.
 */
namespace WorkStation.Frameworks.Core.Data.DataTableValidate
{
    public class ValidateResult
    {
        public bool IsSuccess { get; set; }
        public string Msg { get; set; }
    }
}
