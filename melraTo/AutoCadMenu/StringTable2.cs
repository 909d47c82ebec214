/*
 * Loads an embedded manifest resource once, turns it into a byte array, and serves strings from it
 * by byte offset. StringTable2's static constructor finds the resource by a Base64-encoded name
 * and passes the stream to ResourceDecryptor.Decrypt. Decrypt reads a leading flags byte and,
 * depending on it, DES-decrypts the rest, inflates it, does both, or returns the bytes unchanged.
 * GetString then reads a variable-length size prefix at the given offset and decodes that many
 * bytes as UTF-16. Decrypt keeps its working buffers in static fields and lets only one caller in
 * at a time.
 */
namespace AutoCadMenu {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    
    
    internal class StringTable2 {
        
        /// <summary>
        /// Set once by the static constructor. It holds length-prefixed UTF-16 records that
        /// GetString indexes by byte offset.
        /// </summary>
        internal static readonly Byte[] stringData;
        
        static StringTable2() {
            if (stringData == null) {
                // The resource name is stored Base64-encoded and is decoded as UTF-8 before the
                // lookup.
                string resourceName = "Y21zQUNUTFNjcmlwdGNtc0FDVExTY3JpcHQ=";
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                stringData = ResourceDecryptor.Decrypt(resourceStream);
            }
        }
        
        /// <summary>
        /// Prefix forms: with the high bit clear, one byte holds a length of 0–127. With bits 10,
        /// two big-endian bytes hold it, top bit masked off. With bits 11, four big-endian bytes
        /// hold it, top two bits masked off. The length counts bytes, not characters.
        /// </summary>
        internal static string GetString(int offset) {
            int length = 0;
            if ((stringData[offset] & 0x80) == 0) {
                length = stringData[offset];
                offset = offset + 1;
            }
            else {
                if ((stringData[offset] & 0x40) == 0) {
                    // Example: bytes 0x81 0x2C give (0x01 << 8) | 0x2C = 300 bytes, which is 150
                    // UTF-16 characters starting two bytes after the prefix.
                    length = (stringData[offset] & unchecked((Int32)(0xffffff7f))) << 8;
                    length = length | stringData[offset + 1];
                    offset = offset + 2;
                }
                else {
                    length = (stringData[offset] & unchecked((Int32)(0xffffff3f))) << 24;
                    length = length | (stringData[offset + 1] << 16);
                    length = length | (stringData[offset + 2] << 8);
                    length = length | stringData[offset + 3];
                    offset = offset + 4;
                }
            }
            // A zero length returns the empty string without reading past the prefix.
            if (length < 1) {
                return string.Empty;
            }
            string value = System.Text.Encoding.Unicode.GetString(stringData, offset, length);
            // Interning makes repeated lookups of equal text return one shared instance.
            return string.Intern(value);
        }
    }
    internal class ResourceDecryptor {
        
        /// <summary>
        /// Reused across calls. Decrypt rewinds it but never truncates it, then copies it out with
        /// ToArray.
        /// </summary>
        private static System.IO.MemoryStream decryptBuffer;
        
        private static System.IO.MemoryStream inflateBuffer;
        
        private static object syncRoot;
        
        private static int decryptCapacity;
        
        private static int inflateCapacity;
        
        static ResourceDecryptor() {
            // These sentinels tell Decrypt how to size each buffer on first use: the decrypt
            // buffer from the stream length, the inflate buffer from twice the source length.
            ResourceDecryptor.decryptCapacity = System.Int32.MaxValue;
            ResourceDecryptor.inflateCapacity = System.Int32.MinValue;
            ResourceDecryptor.decryptBuffer = null;
            ResourceDecryptor.inflateBuffer = null;
            ResourceDecryptor.syncRoot = new object();
        }
        
        /// <summary>
        /// Parses the 16 hex digits after "PublicKeyToken=" into 8 bytes. It returns null when the
        /// token is absent, reads as null, or fails to parse.
        /// </summary>
        private static System.Byte[] GetPublicKeyToken(System.Reflection.Assembly assembly) {
            try {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0) {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0) {
                    return null;
                }
                index = index + 15;
                if (fullName[index] == 'n' || fullName[index] == 'N') {
                    return null;
                }
                string tokenText = fullName.Substring(index, 16);
                long token = Int64.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
                System.Byte[] tokenBytes = BitConverter.GetBytes(token);
                // On a little-endian machine, reversing puts the bytes back in the order the hex
                // text was written.
                System.Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch {
            }
            return null;
        }
        
        /// <summary>
        /// Stream layout: one flags byte comes first. If flag 2 is set, an 8-byte IV, an 8-byte key
        /// and the DES ciphertext follow. If flag 8 is set, the payload, after any decryption, is a
        /// raw deflate stream. With neither flag set, the remaining bytes are returned as read.
        /// </summary>
        internal static System.Byte[] Decrypt(System.IO.Stream stream) {
            System.Threading.Monitor.Enter(ResourceDecryptor.syncRoot);
            try {
                System.IO.Stream source = stream;
                System.IO.MemoryStream result = null;
                System.Byte flags = (System.Byte)stream.ReadByte();
                if ((flags & 2) != 0) {
                    System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
                    System.Byte[] iv = new System.Byte[8];
                    stream.Read(iv, 0, 8);
                    des.IV = iv;
                    System.Byte[] key = new System.Byte[8];
                    stream.Read(key, 0, 8);
                    bool keyIsEmpty = true;
                    foreach (System.Byte keyByte in key) {
                        if (keyByte != 0) {
                            keyIsEmpty = false;
                            break;
                        }
                    }
                    // An all-zero key means the executing assembly's public key token is used as
                    // the key.
                    if (keyIsEmpty) {
                        key = ResourceDecryptor.GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
                    }
                    des.Key = key;
                    if (ResourceDecryptor.decryptBuffer == null) {
                        if (ResourceDecryptor.decryptCapacity == System.Int32.MaxValue) {
                            ResourceDecryptor.decryptBuffer = new System.IO.MemoryStream((System.Int32)stream.Length);
                        }
                        else {
                            ResourceDecryptor.decryptBuffer = new System.IO.MemoryStream(ResourceDecryptor.decryptCapacity);
                        }
                    }
                    ResourceDecryptor.decryptBuffer.Position = 0L;
                    System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor();
                    int inputBlockSize = decryptor.InputBlockSize;
                    System.Byte[] outputBlock = new System.Byte[decryptor.OutputBlockSize];
                    System.Byte[] inputBlock = new System.Byte[decryptor.InputBlockSize];
                    int position = (System.Int32)stream.Position;
                    // Whole blocks are fed in while more than one block remains, so the last block
                    // goes to TransformFinalBlock. Example: with 8-byte blocks and 24 bytes left,
                    // two blocks pass through the loop and the last 8 through the final call.
                    while (position + inputBlockSize < stream.Length) {
                        stream.Read(inputBlock, 0, inputBlockSize);
                        int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                        ResourceDecryptor.decryptBuffer.Write(outputBlock, 0, written);
                        position = position + inputBlockSize;
                    }
                    stream.Read(inputBlock, 0, (System.Int32)(stream.Length - position));
                    System.Byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (System.Int32)(stream.Length - position));
                    ResourceDecryptor.decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                    // The decrypted bytes become the source for inflation, rewound to their start.
                    source = ResourceDecryptor.decryptBuffer;
                    source.Position = 0L;
                    result = ResourceDecryptor.decryptBuffer;
                }
                // Any exception while inflating is swallowed. The result then stays as it was
                // before this step: the decrypted buffer or null.
                if ((flags & 8) != 0) {
                    try {
                        if (ResourceDecryptor.inflateBuffer == null) {
                            if (ResourceDecryptor.inflateCapacity == System.Int32.MinValue) {
                                ResourceDecryptor.inflateBuffer = new System.IO.MemoryStream((System.Int32)source.Length * 2);
                            }
                            else {
                                ResourceDecryptor.inflateBuffer = new System.IO.MemoryStream(ResourceDecryptor.inflateCapacity);
                            }
                        }
                        ResourceDecryptor.inflateBuffer.Position = 0L;
                        // When flag 2 is clear, the inflater reads the original stream directly
                        // after the flags byte.
                        System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);
                        int chunkSize = 1000;
                        System.Byte[] chunk = new System.Byte[chunkSize];
                        int read;
                        do {
                            read = inflater.Read(chunk, 0, chunkSize);
                            if (read > 0) {
                                ResourceDecryptor.inflateBuffer.Write(chunk, 0, read);
                            }
                        } while (read >= chunkSize);
                        result = ResourceDecryptor.inflateBuffer;
                    }
                    catch (System.Exception) {
                    }
                }
                if (result != null) {
                    return result.ToArray();
                }
                // Reached only when no transform produced output. It copies whatever is left in
                // the original stream.
                System.Byte[] raw = new System.Byte[stream.Length - stream.Position];
                stream.Read(raw, 0, raw.Length);
                return raw;
            }
            finally {
                // Releasing the lock in finally means a failed decrypt cannot block later callers.
                System.Threading.Monitor.Exit(ResourceDecryptor.syncRoot);
            }
        }
    }
}
