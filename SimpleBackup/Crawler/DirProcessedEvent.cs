/*
 * Signature for crawler handlers called with arguments for a processed directory.
 */
namespace SimpleBackup.Crawler
{
    public delegate void DirProcessedEvent(DirProcessedEventArgs dirEventArgs);
}
