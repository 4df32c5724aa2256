/*
 * Two choices between absolute and relative form for file paths.
 */
namespace DotNetLib
{
    public enum FilePathMode
    {
        UseAbsolutePath,
        UseRelativePath
    }
}
