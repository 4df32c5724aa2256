/*
 * Two choices between absolute and relative form for folder paths.
 */
namespace DotNetLib
{
    public enum FolderPathMode
    {
        UseAbsolutePath,
        UseRelativePath
    }
}
