/*
 * Two choices telling whether a file is picked for opening or saving.
 */
namespace DotNetLib
{
    public enum FileSelectMode
    {
        FileSelectOpen,
        FileSelectSave
    }
}
