using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Signs data the way the backend does: lowercase hex MD5 of the UTF-8 bytes.
/// </summary>
public static class MD5Hasher {

	public static string GetSignature(string data) {
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(data));
		
		StringBuilder signature = new StringBuilder();
		for(int i = 0; i < hash.Length; i++) {
			signature.Append(hash[i].ToString("x2"));
		}
		
		return signature.ToString();
	}
}
