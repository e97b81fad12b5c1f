using MvvmCross.Plugins.File.Wpf;

/// <summary>
/// The program's file store: files of the storage folder given at construction.
/// </summary>
public sealed class SafeFileStore : MvxWpfFileStore
{
    public SafeFileStore(string rootPath) : base(rootPath)
    {
    }
}
