using System;

/// <summary>
/// Byte copying for the record buffers, destination first as in Win32 CopyMemory.
/// </summary>
public static class BufferTool {

	public static void CopyMemory(byte[] dst, int dstOffset, byte[] src, int srcOffset, int count) {
		Buffer.BlockCopy(src, srcOffset, dst, dstOffset, count);
	}
}
