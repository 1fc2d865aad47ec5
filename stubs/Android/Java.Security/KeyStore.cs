// Stand-in for java.security's KeyStore and keys: the "AndroidKeyStore" keeps generated keys in memory, one per alias.
using System;
using System.Collections.Generic;

namespace Java.Security
{
    public interface IKey
    {
        string Algorithm { get; }
        string Format { get; }
        byte[] GetEncoded();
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
        static readonly Dictionary<string, IKey> Entries = new Dictionary<string, IKey>();
        bool loaded;

        KeyStore() { }

        public interface ILoadStoreParameter { }

        public static KeyStore GetInstance(string type)
        {
            if (type != AndroidKeyStore) throw new KeyStoreException(type + " not found");
            return new KeyStore();
        }

        public void Load(ILoadStoreParameter param) => loaded = true;

        public IKey GetKey(string alias, char[] password)
        {
            Loaded();
            lock (Entries) return Entries.TryGetValue(alias, out var key) ? key : null;
        }

        public bool ContainsAlias(string alias)
        {
            Loaded();
            lock (Entries) return Entries.ContainsKey(alias);
        }

        /// <summary>Stores a key made by a KeyGenerator of this provider, replacing any key under the alias.</summary>
        internal static void Put(string alias, IKey key)
        {
            lock (Entries) Entries[alias] = key;
        }

        void Loaded()
        {
            if (!loaded) throw new KeyStoreException("Uninitialized keystore");
        }
    }
}
