/*
 * Wraps any delegate as a filter expression, so Filter.Accept or Deny can take a lambda over
 * FilterParams.
 */
namespace Sofa.Log;

public class GenericFilter : IFilterExpression
{
    private Predicate<FilterParams> Matches_ { get; }
    
    public GenericFilter(Predicate<FilterParams> matches)
    {
        Matches_ = matches;
    }

    public bool Matches(FilterParams filterParams) => Matches_(filterParams);
}
