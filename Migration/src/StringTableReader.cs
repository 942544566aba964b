/*
 * Keeps static state for reading a binary string table, including open and loaded flags and an
 * id-to-string cache.
 */
using System.Collections.Generic;
using System.IO;
using ZALib;

internal static class StringTableReader
{
	private static BinaryReader reader;
	private static byte[] headerBytes;
	private static short entryCount;
	private static bool isOpen;
	private static byte[] tableBytes;
	private static bool isLoaded;
	private static readonly Dictionary<int, string> strings = new Dictionary<int, string>(0x58);
}
