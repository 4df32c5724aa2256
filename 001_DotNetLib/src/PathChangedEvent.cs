/*
 * Signature for handlers notified that a path has changed.
 */
namespace DotNetLib
{
    public delegate void PathChangedEvent(object sender, PathChangedEventArgs e);
}
