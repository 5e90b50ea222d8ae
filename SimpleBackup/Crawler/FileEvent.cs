/*
 * Signature for crawler handlers that receive file event arguments.
 */
namespace SimpleBackup.Crawler
{
    public delegate void FileEvent(FileEventArgs fileEventArgs);
}
