// Stand-in for Unity's AssetBundle: LoadFromFile accepts only a file that starts with the "UnityFS" signature.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly byte[] s_Signature = Encoding.ASCII.GetBytes("UnityFS");

        /// <summary>A bundle when the file exists and begins with "UnityFS"; null otherwise.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                var head = new byte[s_Signature.Length];
                int read = 0;
                try
                {
                    using (var f = File.OpenRead(path))
                    {
                        int n;
                        while (read < head.Length && (n = f.Read(head, read, head.Length - read)) > 0) read += n;
                    }
                }
                catch (IOException) { read = 0; }
                catch (System.UnauthorizedAccessException) { read = 0; }

                bool ok = read == head.Length;
                for (int i = 0; ok && i < head.Length; i++) ok = head[i] == s_Signature[i];
                if (ok) return new AssetBundle { name = Path.GetFileName(path) };
            }
            return null;
        }

        /// <summary>Nothing is held, so there is nothing to free.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
