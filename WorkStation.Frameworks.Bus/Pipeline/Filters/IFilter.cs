/*
 * Declares a yes-or-no test on a message, which a handle holds as its Filter.
 */
namespace WorkStation.Frameworks.Bus.Pipeline.Filters
{
    public interface IFilter
    {
        bool IsMatched(object msg);
    }
}
