/*
 * Signature for crawler handlers that receive exception event arguments.
 */
namespace SimpleBackup.Crawler
{
    public delegate void ExceptionEvent(ExceptionEventArgs exceptionEventArgs);

}
