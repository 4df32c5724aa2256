/*
 * Reports a command's description and whether the matching action is available.
 */
namespace DotNetLib
{
    public delegate void StackStateChangedEvent(string command_info, bool is_enabled);
}
