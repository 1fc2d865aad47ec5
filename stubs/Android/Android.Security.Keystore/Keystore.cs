// Stand-in for android.security.keystore: the spec a keystore key is generated with, and its constant names.
using System;
using Java.Security.Spec;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose { Encrypt = 1, Decrypt = 2 }

    public static class KeyProperties
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string BlockModeGcm = "GCM";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
        public const string EncryptionPaddingNone = "NoPadding";
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        /// <summary>
        /// Holds only the alias, purposes, block modes, paddings and authentication flag; Android's
        /// spec also carries key size, digests, validity dates and more.
        /// </summary>
        KeyGenParameterSpec(Builder b)
        {
            KeystoreAlias = b.Alias;
            Purposes = b.Purposes;
            BlockModes = b.Modes;
            EncryptionPaddings = b.Paddings;
            IsUserAuthenticationRequired = b.AuthRequired;
        }

        public string KeystoreAlias { get; }
        public KeyStorePurpose Purposes { get; }
        public string[] BlockModes { get; }
        public string[] EncryptionPaddings { get; }
        public bool IsUserAuthenticationRequired { get; }

        public sealed class Builder : Java.Lang.Object
        {
            internal readonly string Alias;
            internal readonly KeyStorePurpose Purposes;
            internal string[] Modes = Array.Empty<string>();
            internal string[] Paddings = Array.Empty<string>();
            internal bool AuthRequired;

            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                if (string.IsNullOrEmpty(keystoreAlias)) throw new ArgumentException("keystoreAlias must not be empty");
                Alias = keystoreAlias;
                Purposes = purposes;
            }

            public Builder SetBlockModes(params string[] blockModes) { Modes = blockModes ?? Array.Empty<string>(); return this; }
            public Builder SetEncryptionPaddings(params string[] paddings) { Paddings = paddings ?? Array.Empty<string>(); return this; }
            public Builder SetUserAuthenticationRequired(bool required) { AuthRequired = required; return this; }
            public KeyGenParameterSpec Build() => new KeyGenParameterSpec(this);
        }
    }
}
