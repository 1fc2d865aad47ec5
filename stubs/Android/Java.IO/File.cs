// Stand-in for java.io.File over the host file system.
namespace Java.IO
{
    public interface ISerializable { }

    public class File : Java.Lang.Object, ISerializable
    {
        public File(string pathname) { Path = pathname; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(Path)) return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }
        public bool CreateNewFile()
        {
            if (Exists()) return false;
            // A missing parent folder throws System.IO.DirectoryNotFoundException here, where Java
            // throws java.io.IOException.
            System.IO.File.WriteAllBytes(Path, new byte[0]);
            return true;
        }
        public override string ToString() => Path;
    }
}
