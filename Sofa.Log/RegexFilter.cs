/*
 * Matches when the pattern is found anywhere in either the logger name or the message, ignoring
 * case.
 */
using System.Text.RegularExpressions;

namespace Sofa.Log;

public class RegexFilter : IFilterExpression
{
    private string regexExpression;

    public RegexFilter(string regexExpression)
    {
        this.regexExpression = regexExpression;
    }
    /// <summary>
    /// The pattern is parsed only here, so an invalid pattern throws when the first entry is
    /// filtered, not when the filter is constructed.
    /// </summary>
    public bool Matches(FilterParams filterParams) => 
        Regex.Match(filterParams.Name, regexExpression, RegexOptions.IgnoreCase).Success ||
        Regex.Match(filterParams.Message, regexExpression, RegexOptions.IgnoreCase).Success;
}
