/*
 * Returns MD5 digests as 32-character lowercase hex strings. The string overload hashes UTF-16LE
 * bytes, so its result differs from hashing the same text's UTF-8.
 */
using System.Text;
using System.Security.Cryptography;

public class MD5Hash
{
	public MD5Hash()
	{
	}

	public static string ComputeHash(byte[] datas)
	{
		MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = MD5.ComputeHash(datas);
		return System.BitConverter.ToString(hashBytes).ToLower().Replace("-", string.Empty);
	}

	public static string ComputeHash(string str)
	{
		return ComputeHash(Encoding.Unicode.GetBytes(str));
	}
}
