// Stand-in for java.security's KeyStore and keys: the "AndroidKeyStore" keeps generated keys, one per alias, in a file
// under Device.StorageDir (so they survive an app restart, as the device's keystore does).
using System;
using System.Collections.Generic;
using Android.Security.Keystore;
using Javax.Crypto;

namespace Java.Security
{
    public interface IKey
    {
        string Algorithm { get; }
    }

    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message) { }
    }

    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message) { }
    }

    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message) { }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message) { }
    }

    public class KeyStore : Java.Lang.Object
    {
        public const string AndroidKeyStore = "AndroidKeyStore";
        /// <summary>Alias to "algorithm|key material (base64)|purposes|block modes|paddings|user authentication required".</summary>
        static readonly Microsoft.Maui.Storage.JsonStore Entries = new Microsoft.Maui.Storage.JsonStore("keystore.json");
        bool loaded;

        KeyStore() { }

        public interface ILoadStoreParameter { }

        public static KeyStore GetInstance(string type)
        {
            // Only AndroidKeyStore is offered. Android also provides other types, such as PKCS12.
            if (type != AndroidKeyStore) throw new KeyStoreException(type + " not found");
            return new KeyStore();
        }

        public void Load(ILoadStoreParameter param) => loaded = true;

        public IKey GetKey(string alias, char[] password)
        {
            Loaded();
            var entry = Entries.Use(d => d.TryGetValue(alias, out var e) ? e.Split('|') : null, false);
            if (entry == null) return null;
            var spec = new KeyGenParameterSpec.Builder(alias, Enum.Parse<KeyStorePurpose>(entry[2]))
                .SetBlockModes(entry[3].Split(',', StringSplitOptions.RemoveEmptyEntries))
                .SetEncryptionPaddings(entry[4].Split(',', StringSplitOptions.RemoveEmptyEntries))
                .SetUserAuthenticationRequired(bool.Parse(entry[5]))
                .Build();
            return new SecretKey(entry[0], Convert.FromBase64String(entry[1]), spec);
        }

        /// <summary>Stores a key made by a KeyGenerator of this provider, replacing any key under the alias.</summary>
        internal static void Put(string alias, SecretKey key)
        {
            var spec = key.Spec;
            var entry = string.Join("|", key.Algorithm, Convert.ToBase64String(key.Material), spec.Purposes.ToString(),
                string.Join(",", spec.BlockModes), string.Join(",", spec.EncryptionPaddings), spec.IsUserAuthenticationRequired.ToString());
            // The key material is written as base64 into a JSON file. The device's AndroidKeyStore
            // keeps key material out of the app process and never hands it back.
            Entries.Use(d => d[alias] = entry, true);
        }

        void Loaded()
        {
            if (!loaded) throw new KeyStoreException("Uninitialized keystore");
        }
    }
}
