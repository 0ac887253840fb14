// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame does not ship.
// The device is a real folder: $PROTOTYPEDEFENSE_SAVE_ROOT, or a per-user folder by default.
// A container is a subfolder named by the title string. The device counts as connected only
// when that root folder exists or can be made.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public const string RootVariable = "PROTOTYPEDEFENSE_SAVE_ROOT";

        public static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PrototypeDefense");
                }
                return root;
            }
        }

        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(RootPath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(RootPath, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
