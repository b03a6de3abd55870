using System.Security.Cryptography;
using System.Text;

namespace MelbeFen.Basis
{
	public static class Crypt
	{
		/// <summary>
		/// MD5 of the string's UTF-8 bytes (a key for paths, not a secret).
		/// </summary>
		public static byte[] getHash(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			}
		}

		public static bool isEquals(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
			{
				return false;
			}
			for (int i = 0; i < a.Length; ++i)
			{
				if (a[i] != b[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
