/*
 * Handles a failed download: it logs the failure, reports RES_DOWNLOAD_FAILED through ApmSystem,
 * and then either shows a Retry/Exit dialog or switches CDN URL and retries on its own. All state
 * is static, so SetDownloadConfigData supplies the messages and codes before a download and
 * OnDownLoadSuccess resets the state. When a backup URL is configured, failures alternate between
 * a silent switch-and-retry and a switch followed by the dialog.
 */
using UnityEngine;
using System;
using Zero.Plugins.Base;
using Zero.Plugins.Utils;
using Zero.Plugins.Common;

namespace Zero.Plugins.Utils
{
	public class DriverDownloadStatusUtil
	{
		
		/// <summary>
		/// errorInfo is used as a BaseLogger format string with the url and error, or with the file
		/// path.
		/// </summary>
		private static DownLoadTypeData useData;
		/// <summary>
		/// Trace with a backup configured: the first failure switches, sets this to true and
		/// retries; the second switches, shows the dialog and sets it back to false.
		/// </summary>
		private static bool isShowConfirm = false;
		private static bool isInited = false;
		
		public struct DownLoadTypeData
		{
			public int    switchRetryTime;
			public int    errorCode;
			public int    bakErrorCode;
			public string errorContentKey;
			public string errorInfo;

			public DownLoadTypeData(int _switchRetryTime, int _errorCode, int _bakErrorCode, string _errorContentKey, string _errorInfo)
			{
				this.switchRetryTime = _switchRetryTime;
				this.errorCode = _errorCode;
				this.bakErrorCode = _bakErrorCode;
				this.errorContentKey = _errorContentKey;
				this.errorInfo = _errorInfo;
			}
		}

		public DriverDownloadStatusUtil()
		{
		}

		public static void SetDownloadConfigData( DownLoadTypeData data )
		{
			useData = data;
			isInited = true;
		}
		
		public static void OnDownLoadFailed( BaseNativeProxy.showConfirmCallback retryCallBack, WWW www = null, string filePath = ""  )
		{

			if( isInited == false )
			{
				// Only logs, then goes on with whatever useData was last set, or default values.
				BaseLogger.Error( "下载之前未初始化下载类型数据" );
			}
			
			//下载失败时日志逻辑--start
			if( null != www )
			{
				BaseLogger.Error( useData.errorInfo, www.url, www.error );
				string wwwHeaderInfo = ApmSystem.GetRespHeaderInfo(www);
				ApmSystem.Send(LogRespondData.RES_DOWNLOAD_FAILED, string.Format("url={0} error={1} 目标资源ip信息:{2}", www.url, www.error, wwwHeaderInfo));
			}
			else if(!string.IsNullOrEmpty( filePath ))
			{
				BaseLogger.Error( useData.errorInfo, filePath );
				ApmSystem.Send(LogRespondData.RES_DOWNLOAD_FAILED, string.Format("filePath={0}", filePath));
			}
			// A backup is usable only when useBackup splits on '|' into exactly two parts: "a|b"
			// qualifies, while "a" and "a|b|c" go straight to the dialog.
			if( !CanUseBackup() )
			{
				ShowConfirm( useData.errorContentKey, useData.errorCode, retryCallBack );
				return;
			}
			
			//CDN切换逻辑
			SwitchBackUpState();
			if (isShowConfirm)
			{
				ShowConfirm(useData.errorContentKey, useData.errorCode, retryCallBack);
				isShowConfirm = false;
			}
			else
			{
				isShowConfirm = true;
				retryCallBack();
			}
		}

		public static void OnDownLoadSuccess()
		{
			isShowConfirm = false;
			isInited = false;
		}

		private static bool CanUseBackup()
		{
			if( string.IsNullOrEmpty( DriverConfig.urlList.useBackup ) == false
			   && DriverConfig.urlList.useBackup.Split( '|' ).Length == 2 )
			{
				return true;
			}
			return false;
		}

		private static void SwitchBackUpState()
		{
			DriverConfig.urlList.SetBackupState();
			ApmSystem.ResetCDNIP();
			//切换了下载地址进行定制日志上传
			if (DriverConfig.urlList.baseUrl.Contains("bak"))
			{
				// Reported only when the new baseUrl contains "bak", so switching back is not
				// reported.
				ApmSystem.Send(LogRespondData.CDN_SWITCH_TO_BACKUP, string.Empty);
			}
		}

		/// <summary>
		/// The dialog body is the localized message with the error code in parentheses, and the
		/// cancel action is wired to BaseNativeProxy.Instance.exit, so choosing Exit quits the app
		/// outside the editor.
		/// </summary>
		private static void ShowConfirm( string contentKey, int errorCode, BaseNativeProxy.showConfirmCallback retryCallBack )
		{
			BaseNativeProxy.Instance.showConfirm(DriverTPHelper.I18NGetContent("Prompt"),
			                                     string.Format("{0}({1})", DriverTPHelper.I18NGetContent(contentKey), errorCode),
			                                     DriverTPHelper.I18NGetContent("Retry"), 
			                                     DriverTPHelper.I18NGetContent("Exit"),
			                                     retryCallBack,
			                                     new BaseNativeProxy.showConfirmCallback(BaseNativeProxy.Instance.exit));
		}
	}
}
