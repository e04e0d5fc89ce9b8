namespace Alvario.Cache
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Keeps downloaded textures on disk under Application.persistentDataPath, so images are
    /// fetched once and reused across sessions until they expire. Each cache key names its own
    /// folder; an index file in it maps every URL to its file and expiry time.
    /// </summary>
    public class TextureCache : MonoBehaviour
    {
        private const string IndexFileName = "index.json";
        private const string EntryFileExtension = ".tex";

        /// <summary>
        /// How long an entry stays valid when AddToCache is given no expiry date.
        /// </summary>
        [SerializeField]
        protected float DefaultLifetimeDays = 7f;

        [Serializable]
        protected class CacheEntry
        {
            public string Url;
            public string FileName;
            /// <summary>
            /// Expiry as UTC ticks.
            /// </summary>
            public long ExpirationTicks;
        }

        [Serializable]
        protected class CacheIndex
        {
            public List<CacheEntry> Entries = new List<CacheEntry>();
        }

        private readonly Dictionary<string, CacheEntry> entries = new Dictionary<string, CacheEntry>();

        /// <summary>
        /// Textures already read from disk in this session, so each file is decoded once.
        /// </summary>
        private readonly Dictionary<string, Texture2D> loadedTextures = new Dictionary<string, Texture2D>();

        public string CacheKey { get; private set; }

        public string CacheFolder { get; private set; }

        /// <summary>
        /// Opens the cache stored under the given key, creating its folder when it doesn't exist
        /// yet. An unreadable index starts the cache empty; CleanUpCache then removes the
        /// orphaned files.
        /// </summary>
        public void LoadCache(string key)
        {
            CacheKey = key;
            CacheFolder = Path.Combine(Application.persistentDataPath, key);
            Directory.CreateDirectory(CacheFolder);

            entries.Clear();
            loadedTextures.Clear();

            string indexPath = Path.Combine(CacheFolder, IndexFileName);
            if (File.Exists(indexPath))
            {
                try
                {
                    CacheIndex index = JsonUtility.FromJson<CacheIndex>(File.ReadAllText(indexPath));
                    if (index != null && index.Entries != null)
                    {
                        foreach (CacheEntry entry in index.Entries)
                        {
                            if (entry != null && !string.IsNullOrEmpty(entry.Url) && !string.IsNullOrEmpty(entry.FileName))
                            {
                                entries[entry.Url] = entry;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("TextureCache: index of " + key + " unreadable, starting empty: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Drops expired entries and entries whose file is gone, and deletes every file in the
        /// cache folder that no entry names.
        /// </summary>
        public void CleanUpCache()
        {
            long now = DateTime.UtcNow.Ticks;
            List<string> removedUrls = new List<string>();
            foreach (CacheEntry entry in entries.Values)
            {
                if (entry.ExpirationTicks <= now || !File.Exists(GetEntryPath(entry)))
                {
                    removedUrls.Add(entry.Url);
                }
            }
            foreach (string url in removedUrls)
            {
                RemoveEntry(url);
            }

            HashSet<string> knownFiles = new HashSet<string>();
            foreach (CacheEntry entry in entries.Values)
            {
                knownFiles.Add(entry.FileName);
            }
            foreach (string path in Directory.GetFiles(CacheFolder))
            {
                string fileName = Path.GetFileName(path);
                if (fileName != IndexFileName && !knownFiles.Contains(fileName))
                {
                    DeleteFile(path);
                }
            }

            SaveIndex();
        }

        /// <summary>
        /// Gives the cached texture of the URL. An expired or unreadable entry is removed and
        /// counts as a miss.
        /// </summary>
        public bool TryGetCachedEntity(string url, out Texture2D texture)
        {
            texture = null;
            CacheEntry entry;
            if (string.IsNullOrEmpty(url) || !entries.TryGetValue(url, out entry))
            {
                return false;
            }

            if (entry.ExpirationTicks <= DateTime.UtcNow.Ticks)
            {
                RemoveEntry(url);
                SaveIndex();
                return false;
            }

            if (loadedTextures.TryGetValue(url, out texture) && texture != null)
            {
                return true;
            }

            texture = ReadTexture(GetEntryPath(entry));
            if (texture == null)
            {
                RemoveEntry(url);
                SaveIndex();
                return false;
            }

            loadedTextures[url] = texture;
            return true;
        }

        /// <summary>
        /// Stores the texture for the URL, replacing an earlier entry. Without an expiry date the
        /// entry lives DefaultLifetimeDays.
        /// </summary>
        public void AddToCache(string url, Texture2D texture, DateTime? expirationDate)
        {
            if (string.IsNullOrEmpty(url) || texture == null)
            {
                return;
            }

            DateTime expiration = expirationDate.HasValue
                ? expirationDate.Value.ToUniversalTime()
                : DateTime.UtcNow.AddDays(DefaultLifetimeDays);

            CacheEntry entry = new CacheEntry
            {
                Url = url,
                FileName = GetFileName(url),
                ExpirationTicks = expiration.Ticks
            };

            try
            {
                WriteTexture(GetEntryPath(entry), texture);
            }
            catch (IOException e)
            {
                Debug.LogWarning("TextureCache: could not write " + url + ": " + e.Message);
                return;
            }

            entries[url] = entry;
            loadedTextures[url] = texture;
            SaveIndex();
        }

        private void RemoveEntry(string url)
        {
            CacheEntry entry;
            if (entries.TryGetValue(url, out entry))
            {
                DeleteFile(GetEntryPath(entry));
                entries.Remove(url);
            }
            loadedTextures.Remove(url);
        }

        private void SaveIndex()
        {
            CacheIndex index = new CacheIndex();
            index.Entries.AddRange(entries.Values);
            File.WriteAllText(Path.Combine(CacheFolder, IndexFileName), JsonUtility.ToJson(index));
        }

        private string GetEntryPath(CacheEntry entry)
        {
            return Path.Combine(CacheFolder, entry.FileName);
        }

        /// <summary>
        /// The file name is the SHA-1 of the URL, so any URL gives a valid, fixed-length name.
        /// </summary>
        private static string GetFileName(string url)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(url));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower() + EntryFileExtension;
            }
        }

        /// <summary>
        /// A cache file holds the width and height (two 32-bit integers) followed by the pixels
        /// as RGBA bytes, row by row from the bottom.
        /// </summary>
        private static void WriteTexture(string path, Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(texture.width);
                writer.Write(texture.height);
                foreach (Color32 pixel in pixels)
                {
                    writer.Write(pixel.r);
                    writer.Write(pixel.g);
                    writer.Write(pixel.b);
                    writer.Write(pixel.a);
                }
            }
        }

        /// <summary>
        /// Reads a file written by WriteTexture; a missing, short or damaged file gives null.
        /// </summary>
        private static Texture2D ReadTexture(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    int width = reader.ReadInt32();
                    int height = reader.ReadInt32();
                    if (width <= 0 || height <= 0 || reader.BaseStream.Length - reader.BaseStream.Position != 4L * width * height)
                    {
                        return null;
                    }

                    byte[] bytes = reader.ReadBytes(4 * width * height);
                    Color32[] pixels = new Color32[width * height];
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        pixels[i] = new Color32(bytes[4 * i], bytes[4 * i + 1], bytes[4 * i + 2], bytes[4 * i + 3]);
                    }

                    Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
                    texture.SetPixels32(pixels);
                    texture.Apply();
                    return texture;
                }
            }
            catch (IOException)
            {
                return null;
            }
        }

        private static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning("TextureCache: could not delete " + path + ": " + e.Message);
            }
        }
    }
}
