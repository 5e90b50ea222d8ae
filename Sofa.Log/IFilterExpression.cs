/*
 * A single test that Filter runs against the parameters of each log entry.
 */
namespace Sofa.Log;

public interface IFilterExpression
{
    bool Matches(FilterParams filterParams);
}
