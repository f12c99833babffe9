// Stand-in for the maker's DesCrypt helper: DES-CBC, PKCS7, key = first 8 key bytes (zero-padded), zero IV.
using System;
using System.Security.Cryptography;

public static class DesCrypt
{
	public static byte[] Encrypt(byte[] key, byte[] data) {
		using (var des = Create(key)) return des.EncryptCbc(data, new byte[8]);
	}

	public static byte[] Decrypt(byte[] key, byte[] data) {
		using (var des = Create(key)) return des.DecryptCbc(data, new byte[8]);
	}

	static DES Create(byte[] key) {
		var k = new byte[8];
		Array.Copy(key, k, Math.Min(8, key.Length));
		var des = DES.Create();
		des.Key = k;
		return des;
	}
}
