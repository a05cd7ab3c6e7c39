// Stand-in for UnityEngine.Resources and TextAsset: files under the program's Resources/ folder
// (extension dropped, as Unity does) load as TextAssets; prefabs and scriptable objects have no
// files here, so the host registers them in memory with Resources.Register. Own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();

        static Resources()
        {
            EngineLoop.OnReset(() =>
            {
                registered.Clear();
                loaded.Clear();
            });
        }

        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>
        /// Registers an in-memory asset under a Resources path. A GameObject becomes a prefab: it
        /// leaves the scene and its scripts never run; only its clones do. A ScriptableObject gets
        /// OnEnable, as on loading. // host hook
        /// </summary>
        public static void Register(string path, Object asset) // host hook
        {
            registered[path] = asset;
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.assetRoot = true;
            }
            if (asset is ScriptableObject)
            {
                Messages.SendTo(asset, "OnEnable");
            }
        }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out Object asset))
            {
                if (asset is T t)
                {
                    return t;
                }
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    return (T)(object)go.GetComponent(typeof(T));
                }
            }
            // Only text files are read from disk, and only when TextAsset fits T; any other type
            // is found only if it was registered, where Unity would load its asset file.
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return LoadFile(path) as T;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = Path.Combine(Root, path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    string withoutExtension = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    if (LoadFile(withoutExtension) is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            string prefix = path.TrimEnd('/') + "/";
            found.AddRange(registered.Where(r => r.Key.StartsWith(prefix) || path.Length == 0).Select(r => r.Value).OfType<T>());
            return found.ToArray();
        }

        static TextAsset LoadFile(string path)
        {
            if (loaded.TryGetValue(path, out TextAsset cached))
            {
                return cached;
            }
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            // A path that keeps its extension also finds the file here, because the full file name
            // is accepted as well as the stem; Unity needs the extension dropped.
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem);
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file)) { name = stem };
            loaded[path] = asset;
            return asset;
        }
    }
}
