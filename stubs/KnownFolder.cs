// Stand-in for the Syroot.Windows.IO package, which is not served here: only the two members that
// ExportVM and RefMedsUpdSelVM call.
using System;

namespace Syroot.Windows.IO
{
    public enum KnownFolderType
    {
        Documents,
        Downloads
    }

    public class KnownFolder
    {
        public KnownFolder(KnownFolderType type)
        {
            Path = type == KnownFolderType.Documents
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        public string Path { get; private set; }
    }
}
