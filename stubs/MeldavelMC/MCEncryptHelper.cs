// Stand-in for the maker's MCEncryptHelper: TripleDES, key = MD5(UTF-8 key), CBC, zero IV, PKCS7.
using System.Security.Cryptography;
using System.Text;

namespace MeldavelMC.Unity.IO
{
	public static class MCEncryptHelper
	{
		public static byte[] DecryptData(string key, byte[] data) {
			using (var tdes = Create(key)) return tdes.DecryptCbc(data, new byte[8]);
		}

		/// <summary>Inverse of DecryptData (the server stand-in seals its files with it).</summary>
		public static byte[] EncryptData(string key, byte[] data) {
			using (var tdes = Create(key)) return tdes.EncryptCbc(data, new byte[8]);
		}

		static TripleDES Create(string key) {
			var tdes = TripleDES.Create();
			var k = MD5.HashData(Encoding.UTF8.GetBytes(key));
			// Two-key TripleDES written as K1 K2 K1 (OpenSSL's one-shot calls refuse 16-byte keys).
			tdes.Key = [.. k, .. k[..8]];
			return tdes;
		}
	}
}
