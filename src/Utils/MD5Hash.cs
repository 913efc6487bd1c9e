/*
 * Computes MD5 digests as lowercase hex strings from text, bytes or a stream, and checks them
 * against an expected digest. The text overloads encode first and reuse the byte path, and each
 * Verify logs both digests when they differ.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
	public static class MD5Hash
	{
		public static string Get( string input, Encoding e = null )
		{
			if( e == null )
				e = Encoding.Default;

			return Get( e.GetBytes( input ) );
		}

		public static string Get( byte[] input )
		{
			MD5 md5 = MD5.Create();
			byte[] hash = md5.ComputeHash( input );

			StringBuilder sb = new StringBuilder();
			for( int i = 0, length = hash.Length; i < length; i++ )
			{
				// "x2" writes each byte as two lowercase hex digits, so 0x0A becomes "0a" and the
				// 16-byte digest becomes 32 characters.
				sb.Append( hash[i].ToString("x2") );
			}

			return sb.ToString();
		}
		
		public static string Get( System.IO.Stream stream )
		{
			MD5 md5 = MD5.Create();
			// ComputeHash reads from the stream's current position to its end, so callers must
			// position the stream first.
			byte[] hash = md5.ComputeHash( stream );

			StringBuilder sb = new StringBuilder();
			for( int i = 0, length = hash.Length; i < length; i++ )
			{
				sb.Append( hash[i].ToString("x2") );
			}

			return sb.ToString();
		}

		public static bool Verify( string input, string hash, Encoding e = null )
		{
			string ha = Get( input, e );
			// OrdinalIgnoreCase lets an uppercase expected digest match the lowercase one Get
			// produces.
			System.StringComparer comparer	= System.StringComparer.OrdinalIgnoreCase;
			bool isSucceed	= ( 0 == comparer.Compare( ha, hash ) );
			if( !isSucceed )
			{
				BaseLogger.Warning( "[MD5Hash] Verify failed, input:{0}, check:{1}", ha, hash );
			}

			return isSucceed;
		}

		public static bool Verify( byte[] input, string hash )
		{
			string ha = Get( input );
			System.StringComparer comparer	= System.StringComparer.OrdinalIgnoreCase;
			bool isSucceed	= ( 0 == comparer.Compare( ha, hash ) );
			if( !isSucceed )
			{
				BaseLogger.Warning( "[MD5Hash] Verify failed, input:{0}, check:{1}", ha, hash );
			}

			return isSucceed;		
		}

		public static bool Verify( System.IO.Stream input, string hash )
		{
			string ha = Get( input );
			System.StringComparer comparer	= System.StringComparer.OrdinalIgnoreCase;
			bool isSucceed	= ( 0 == comparer.Compare( ha, hash ) );
			if( !isSucceed )
			{
				BaseLogger.Warning( "[MD5Hash] Verify failed, input:{0}, check:{1}", ha, hash );
			}

			return isSucceed;		
		}
	}
}
