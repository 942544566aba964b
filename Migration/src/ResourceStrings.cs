/*
 * Turns integer indexes into strings stored encoded in an embedded manifest resource, decoding
 * each entry on first request and caching it interned. The reader, key data and public key token
 * are loaded lazily on the first miss. Once 1290 distinct strings are cached, the stream is
 * closed, the key data is dropped, and later calls read only the dictionary, without locking.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class ResourceStrings
{   
    /// <summary>
    /// The capacity matches the 1290 entries whose count ends loading.
    /// </summary>
    private static readonly Dictionary<Int32, String> strings = new Dictionary<Int32, String>(1290);
    private static BinaryReader resources;
    private static Byte[] sharedKey;
    private static Int16 length;
    private static Boolean hexMode;
    private static Byte[] publicKeyToken;
    /// <summary>
    /// Once true, lookups skip the lock, and an index that is not cached returns null.
    /// </summary>
    private static Boolean allLoaded;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static String ResolveString(Int32 index)
    {
        String result;
        if (ResourceStrings.allLoaded)
        {
            ResourceStrings.strings.TryGetValue(index, out result);
            return result;
        }
        Assembly executingAssembly;
        Assembly assembly;
        Int16 keyLength;
        AssemblyName name;
        Int32 position;
        Byte[] key;
        Int16 entryKeyLength;
        Int32 dataLength;
        Boolean isAnsi;
        Byte[] data;
        Int32 i;
        Byte mask;
        Char[] chars;
        Int32 j;
        lock (ResourceStrings.strings)
        {
            // Checked again under the lock so that concurrent callers decode each index once and
            // Add never meets a duplicate key.
            if (ResourceStrings.strings.TryGetValue(index, out result)) return result;

            if (ResourceStrings.resources == null)
            {
                executingAssembly = Assembly.GetExecutingAssembly();
                ResourceStrings.hexMode = false;
                ResourceStrings.resources = new BinaryReader(executingAssembly.GetManifestResourceStream("\u2008\u2002\u2009\u2005\u200B\u2003\u200A\u2004\u2005\u2004\u2007\u200A"));
                // If the unmasked header is zero, entries use keys of a fixed length or of their
                // own stored length; any other value is the length of a single shared key that
                // follows the header.
                keyLength = (Int16)(ResourceStrings.resources.ReadInt16() ^ -21423);
                if (keyLength == 0) ResourceStrings.length = (Int16)(ResourceStrings.resources.ReadInt16() ^ 25387);
                else ResourceStrings.sharedKey = ResourceStrings.resources.ReadBytes(keyLength);
                assembly = executingAssembly;
                name = assembly.GetName();
                ResourceStrings.publicKeyToken = name.GetPublicKeyToken();
                // An empty token counts as no token, so only an assembly with a real public key
                // token gets the extra XOR pass.
                if (ResourceStrings.publicKeyToken != null && ResourceStrings.publicKeyToken.Length == 0) ResourceStrings.publicKeyToken = null;
            }

            // The masked index becomes the stream offset of the entry, which holds an optional
            // key, a masked Int32 length and then the data.
            position = index ^ -1686465247;
            ResourceStrings.resources.BaseStream.Position = position;
            if (ResourceStrings.sharedKey != null) key = ResourceStrings.sharedKey;
            else
            {
                // A stored length of -1 means each entry carries its own key length, masked with
                // the entry's offset.
                if (ResourceStrings.length == -1) entryKeyLength = (Int16)(ResourceStrings.resources.ReadInt16() ^ 23833 ^ position);
                else entryKeyLength = ResourceStrings.length;
                if (entryKeyLength == 0) key = null;
                else key = ResourceStrings.resources.ReadBytes(entryKeyLength);
            }
            // The top bit marks one byte per character: an unmasked 0x80000005 means five
            // single-byte characters.
            dataLength = (ResourceStrings.resources.ReadInt32() ^ position ^ -1414607095); isAnsi = (dataLength & Int32.MinValue) != 0;
            if (isAnsi) dataLength &= Int32.MaxValue;
            data = ByteScrambler.Scramble(key, ResourceStrings.resources.ReadBytes(dataLength));
            // Because hexMode is only ever set to false, this pass runs exactly when a token
            // exists; byte i is XORed with token byte i mod 8 rotated left by three bits, so 0x81
            // becomes 0x0C.
            if ((ResourceStrings.publicKeyToken != null) != ResourceStrings.hexMode) for (i = 0; i < dataLength; i++) { mask = ResourceStrings.publicKeyToken[i & 7]; mask = (Byte)(mask << 3 | mask >> 5); data[i] = (Byte)(data[i] ^ mask); }
            // Single-byte entries widen each byte to a char, and all other entries decode as
            // UTF-16 little-endian.
            if (isAnsi && !ResourceStrings.hexMode)
            {
                chars = new Char[dataLength]; for (j = 0; j < dataLength; j++) chars[j] = (Char)data[j]; result = new String(chars);
            }
            else
                result = Encoding.Unicode.GetString(data, 0, data.Length); if (ResourceStrings.hexMode) result = ((index + dataLength) ^ 936568).ToString("X");
            // Interned so that every lookup of the same text shares one instance.
            result = String.Intern(result);
            ResourceStrings.strings.Add(index, result);

            // At 1290 entries every string is cached, so the stream and key data are released and
            // allLoaded moves later calls onto the lock-free path.
            if (ResourceStrings.strings.Count == 1290)
            {
                ResourceStrings.resources.Close();
                ResourceStrings.resources = null; ResourceStrings.publicKeyToken = null; ResourceStrings.sharedKey = null; ResourceStrings.allLoaded = true;
            }
        }
        return result;
    }
}
