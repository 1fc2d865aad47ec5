// Stand-in for javax.crypto on .NET's System.Security.Cryptography: AES keys made by a KeyGenerator
// (kept in the AndroidKeyStore stand-in under the spec's alias) and a Cipher set up from its transformation string.
using System;
using System.Linq;
using System.Security.Cryptography;
using Android.Security.Keystore;
using Java.Security;
using Java.Security.Spec;

namespace Javax.Crypto
{
    public enum CipherMode { EncryptMode = 1 }

    public interface ISecretKey : IKey
    {
    }

    /// <summary>An AES key; a keystore key remembers the spec it was made with, which limits how a Cipher may use it.</summary>
    sealed class SecretKey : Java.Lang.Object, ISecretKey
    {
        readonly byte[] material;

        public SecretKey(string algorithm, byte[] material, KeyGenParameterSpec spec)
        {
            Algorithm = algorithm;
            this.material = material;
            Spec = spec;
        }

        public string Algorithm { get; }

        public KeyGenParameterSpec Spec { get; }
        /// <summary>The key material, for the keystore's file.</summary>
        internal byte[] Material => material;
    }

    public class KeyGenerator : Java.Lang.Object
    {
        readonly string algorithm;
        readonly string provider;
        KeyGenParameterSpec spec;
        const int KeySize = 256;

        KeyGenerator(string algorithm, string provider)
        {
            this.algorithm = algorithm;
            this.provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            if (!string.Equals(algorithm, KeyProperties.KeyAlgorithmAes, StringComparison.OrdinalIgnoreCase))
                throw new NoSuchAlgorithmException(algorithm + " KeyGenerator not available");
            // A null provider gives a software key here; javax.crypto throws
            // IllegalArgumentException for a null provider name and NoSuchProviderException, not
            // NoSuchAlgorithmException, for an unknown one.
            if (provider != null && provider != KeyStore.AndroidKeyStore)
                throw new NoSuchAlgorithmException("no such provider: " + provider);
            return new KeyGenerator(algorithm, provider);
        }

        public void Init(IAlgorithmParameterSpec parameters)
        {
            if (parameters is not KeyGenParameterSpec keySpec)
                throw new InvalidAlgorithmParameterException("Cannot initialize without a KeyGenParameterSpec");
            spec = keySpec;
        }

        public ISecretKey GenerateKey()
        {
            // The key is always 256 bits here, whatever size the spec asks for, unlike the Android
            // keystore, which honours the size set on the KeyGenParameterSpec builder.
            var key = new SecretKey(algorithm, RandomNumberGenerator.GetBytes(KeySize / 8), provider == null ? null : spec);
            if (provider != null)
            {
                if (spec == null) throw new Java.Lang.IllegalStateException("Not initialized");
                KeyStore.Put(spec.KeystoreAlias, key);
            }
            return key;
        }
    }

    public class InvalidAlgorithmParameterException : GeneralSecurityException
    {
        public InvalidAlgorithmParameterException(string message) : base(message) { }
    }

    public class NoSuchPaddingException : GeneralSecurityException
    {
        public NoSuchPaddingException(string message) : base(message) { }
    }

    /// <summary>AES in CBC (PKCS7 padding) or GCM (no padding) mode, as the transformation names.</summary>
    public class Cipher : Java.Lang.Object
    {
        readonly string blockMode;
        readonly string padding;

        Cipher(string blockMode, string padding)
        {
            this.blockMode = blockMode;
            this.padding = padding;
        }

        /// <summary>e.g. "AES/CBC/PKCS7Padding" or "AES/GCM/NoPadding".</summary>
        public static Cipher GetInstance(string transformation)
        {
            var parts = (transformation ?? "").Split('/');
            if (parts.Length != 3 || !string.Equals(parts[0], KeyProperties.KeyAlgorithmAes, StringComparison.OrdinalIgnoreCase))
                throw new NoSuchAlgorithmException("Cannot find any provider supporting " + transformation);
            var blockMode = parts[1].ToUpperInvariant();
            var padding = parts[2];
            if (blockMode == KeyProperties.BlockModeCbc && string.Equals(padding, KeyProperties.EncryptionPaddingPkcs7, StringComparison.OrdinalIgnoreCase)) { }
            else if (blockMode == KeyProperties.BlockModeGcm && string.Equals(padding, KeyProperties.EncryptionPaddingNone, StringComparison.OrdinalIgnoreCase)) { }
            else throw new NoSuchPaddingException("Cannot find any provider supporting " + transformation);
            return new Cipher(blockMode, padding);
        }

        /// <summary>Checks the key may be used this way: an AES key whose keystore spec allows this purpose, block mode and padding.</summary>
        public void Init(CipherMode opmode, IKey key)
        {
            if (key is not SecretKey secret || !string.Equals(secret.Algorithm, KeyProperties.KeyAlgorithmAes, StringComparison.OrdinalIgnoreCase))
                throw new InvalidKeyException(key == null ? "key == null" : "Unsupported key: " + key.Algorithm);
            // Only encryption is accepted, and Init keeps neither the key nor an IV, unlike
            // javax.crypto, whose init readies the cipher and makes a random IV for encryption.
            if (opmode != CipherMode.EncryptMode)
                throw new InvalidKeyException("IV required when decrypting. Use IvParameterSpec or AlgorithmParameters to provide it.");
            if (secret.Spec != null)
            {
                if (!secret.Spec.Purposes.HasFlag(KeyStorePurpose.Encrypt))
                    throw new InvalidKeyException("Keystore operation failed: incompatible purpose");
                if (!secret.Spec.BlockModes.Contains(blockMode, StringComparer.OrdinalIgnoreCase))
                    throw new InvalidKeyException("Keystore operation failed: incompatible block mode");
                if (!secret.Spec.EncryptionPaddings.Contains(padding, StringComparer.OrdinalIgnoreCase) && blockMode != KeyProperties.BlockModeGcm)
                    throw new InvalidKeyException("Keystore operation failed: incompatible padding mode");
            }
        }
    }
}
