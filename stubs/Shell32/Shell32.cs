// Stand-in for the Windows shell's type library "Microsoft Shell Controls And Automation"
// ({50A7E9B0-70EF-11D1-B75A-00A0C90564FE} 1.0). It declares only the members that QuaroLix and the
// launcher call; the objects behind them come from the shell's Shell.Application COM object, which
// exists only on Windows. Builds with Visual Studio's MSBuild take the real type library instead.
namespace Shell32
{
    using System.Collections;

    public interface FolderItem
    {
        string Name { get; }
    }

    public interface FolderItems : IEnumerable
    {
    }

    public interface Folder
    {
        FolderItems Items();

        void CopyHere(object vItem, object vOptions);
    }

    public interface Folder2 : Folder
    {
        FolderItem Self { get; }
    }
}
