// Stand-in for Xamarin.Essentials' SecureStorage on Android, whose net10.0 build only throws here.
// As on a phone, where the Android Keystore holds the key, each value is kept encrypted with a key
// of the device's own, in a folder apart from the app's Personal folder ($HOME/.keystore here).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string Folder => Directory.CreateDirectory(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".keystore")).FullName;

        static AesGcm Key()
        {
            string file = Path.Combine(Folder, "key");
            if (!File.Exists(file))
                File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
            return new AesGcm(File.ReadAllBytes(file), 16);
        }

        /// <summary>The value kept under the key, or null when there is none.</summary>
        public static Task<string> GetAsync(string key)
        {
            string file = Path.Combine(Folder, key);
            if (!File.Exists(file))
                return Task.FromResult<string>(null);
            byte[] data = File.ReadAllBytes(file);
            byte[] plain = new byte[data.Length - 28];
            using (AesGcm aes = Key())
                aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
            return Task.FromResult(Encoding.UTF8.GetString(plain));
        }

        public static Task SetAsync(string key, string value)
        {
            byte[] plain = Encoding.UTF8.GetBytes(value);
            byte[] data = new byte[28 + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, 12));
            using (AesGcm aes = Key())
                aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
            File.WriteAllBytes(Path.Combine(Folder, key), data);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            string file = Path.Combine(Folder, key);
            bool kept = File.Exists(file);
            File.Delete(file);
            return kept;
        }
    }
}
