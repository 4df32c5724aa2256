/*
 * Signature for handlers notified that a file name has changed.
 */
namespace DotNetLib
{
    public delegate void FileNameChangedEvent(object sender, FileNameChangedEventArgs e);
}
