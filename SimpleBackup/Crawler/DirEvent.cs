/*
 * Signature for crawler handlers that receive directory event arguments.
 */
namespace SimpleBackup.Crawler
{
    public delegate void DirEvent(DirEventArgs dirEventArgs);
}
