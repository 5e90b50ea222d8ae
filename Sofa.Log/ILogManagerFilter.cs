/*
 * Contract for managers whose output can be filtered; LogManager.Filter works only when the
 * current manager implements it.
 */
namespace Sofa.Log;

public interface ILogManagerFilter
{
    Filter? Filter { get; set; }
}
