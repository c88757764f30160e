// Stand-in for the outside MD5Core library (only its ABCDStruct helper is in the tree): hands on
// to .NET's own MD5.
namespace MD5
{
	public static class MD5Core
	{
		/// <summary>
		/// The standard 16-byte MD5 of the input.
		/// </summary>
		public static byte[] GetHash(byte[] input)
		{
			return global::System.Security.Cryptography.MD5.HashData(input);
		}
	}
}
