namespace DotNetLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Gives the description of the command that is now available and whether the action is
    /// enabled.
    /// </summary>
    public delegate void StackStateChangedEvent(string command_info, [MarshalAs(UnmanagedType.U1)] bool is_enabled);
}
