using System;
using System.Text;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
	public static class MutexHandle
	{
		//跨用户
		public const string GlobalMuteKeyPrefix = "Global\\";
		//不跨用户
		public const string LocalMuteKeyPrefix = "Local\\";
		
		/// <summary>
		/// Base64, with its '/' turned to '_' (not in its alphabet), keeps backslashes and slashes out of
		/// the name after the namespace prefix, and different keys apart. The "FILE\" prefix
		/// keeps a file lock apart from a plain key with the same text.
		/// </summary>
		public static string EncodeMutexKey( string mutexKey, bool isFile, bool isGlobal = true )
		{
			string base64 = Convert.ToBase64String( Encoding.Default.GetBytes( isFile ? string.Format( "FILE\\{0}", mutexKey ) : mutexKey ) ).Replace( '/', '_' );
			string mask = isGlobal ? GlobalMuteKeyPrefix : LocalMuteKeyPrefix;
			string key = string.Format( "{0}{1}", mask, base64 );

			return key;
		}

		public static bool MutexLockFile( string filePath, Action action, bool isGlobal = true )
		{
			string mutexKey = EncodeMutexKey( filePath, true, isGlobal );
			return MutexLock( mutexKey, action );
		}

		public static bool MutexLock( string mutexKey, Action action )
		{
			// Created unowned. WaitOne has no timeout, so this blocks until the mutex is free.
			using( System.Threading.Mutex mutex = new System.Threading.Mutex( false, mutexKey ) )//Global\\ / Local\\   namespace\\myfilemutex
			{
				bool isLock = false;

				try
				{
					isLock = mutex.WaitOne();

					if( action != null )
						action();

					return true;
				}
				catch( System.Threading.AbandonedMutexException ex )
				{
					BaseLogger.Error( ex.Message );
					// WaitOne gave this thread the mutex that its last owner left unreleased.
					isLock = true;
					return false;
				}
				finally
				{
					if( isLock )
						mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Returns the mutex held by the calling thread, or null. Release it with MuteRelease on
		/// that same thread.
		/// </summary>
		public static System.Threading.Mutex MuteWaitOne( string mutexKey, bool isGlobal = true )
		{
			try
			{
				string mutexName = EncodeMutexKey( mutexKey, false, isGlobal ); //Global\\ / Local\\   namespace\\myfilemutex
				System.Threading.Mutex ret = new System.Threading.Mutex( false, mutexName );

				bool isLock = false;

				try
				{
					isLock = ret.WaitOne();

					return ret;
				}
				catch( System.Threading.AbandonedMutexException ex )
				{
					BaseLogger.Error( ex.Message );
					// WaitOne gave this thread the mutex that its last owner left unreleased.
					ret.ReleaseMutex();

					ret.Close();
					return null;
				}
			}
			catch( System.Threading.AbandonedMutexException ex )
			{
				BaseLogger.Error( ex.Message );
				return null;
			}
		}

		/// <summary>
		/// ReleaseMutex throws if the calling thread does not own the mutex.
		/// </summary>
		public static void MuteRelease( System.Threading.Mutex mutex )
		{
			if( mutex == null )
				return;

			mutex.ReleaseMutex();
			mutex.Close();
		}
	}
}
