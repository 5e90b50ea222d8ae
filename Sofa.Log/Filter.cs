/*
 * Holds two lists of filter expressions and decides whether a log entry passes. Chained Accept and
 * Deny calls fill the lists and return the same instance. String arguments are wrapped as
 * RegexFilter, and other expressions are stored as given.
 */
namespace Sofa.Log;

public class Filter
{
    private List<IFilterExpression> acceptExpressions = new List<IFilterExpression>();
    private List<IFilterExpression> denyExpressions = new List<IFilterExpression>();

    public Filter Accept(string regexExpression)
    {
        acceptExpressions.Add(new RegexFilter(regexExpression));
        return this;
    }

    public Filter Deny(string regexExpression)
    {
        denyExpressions.Add(new RegexFilter(regexExpression));
        return this;
    }

    public Filter Accept(IFilterExpression filterExpression)
    {
        acceptExpressions.Add(filterExpression);
        return this;
    }

    public Filter Deny(IFilterExpression filterExpression)
    {
        denyExpressions.Add(filterExpression);
        return this;
    }

    public bool Accepts(FilterParams filterParams)
    {
        // An empty accept list accepts everything. A deny match always wins, so an entry that
        // matches both lists is rejected.
        bool accepted = acceptExpressions.Count == 0 || acceptExpressions.Any(filterExpression => filterExpression.Matches(filterParams));
        bool denied = denyExpressions.Any(filterExpression => filterExpression.Matches(filterParams));
        return accepted && !denied;
    }
}
