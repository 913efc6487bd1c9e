/*
 * Turns a host name or IP literal into one IPAddress, either by a blocking call or through the DNS
 * begin/end async pattern with a callback. Both paths skip DNS when the text parses as an IP
 * literal, take the first non-loopback address returned, and log failures and report null instead
 * of throwing. ResolveAddressAsync packs the address and callback into ResolveAddressData and
 * hands it to Dns.BeginGetHostAddresses with one shared AsyncCallback, and GHARequestCallback
 * unpacks it when the lookup completes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
	public sealed class NetUtils
	{
        public delegate void ResolveAddressCallback( IPAddress ip );
        class ResolveAddressData
        {
            public string address;
            public ResolveAddressCallback callback;

            public ResolveAddressData( string a, ResolveAddressCallback c )
            {
                address = a;
                callback = c;
            }
        }

		/// <summary>
		/// Returns null when the lookup throws, returns nothing, or returns only loopback
		/// addresses.
		/// </summary>
		public static IPAddress ResolveAddress( string address )
		{
			IPAddress ip = null;
			if( !IPAddress.TryParse( address, out ip ) )
			{
                try
                {
                    IPAddress[] addrList = System.Net.Dns.GetHostAddresses( address );
                    for( int i = 0; i < addrList.Length; i++ )
                    {
                        if( !IPAddress.IsLoopback( addrList[i] ) )
                        {
                            ip = addrList[i];
                            break;
                        }
                    }
                }
                catch( Exception ex )
                {
                    BaseLogger.Warning( "[NetUtils] ResolveAddress {0} ex:{1}", address, ex.Message );
                    ip = null;
                }
			}
			
			return ip;
		}
        /// <summary>
        /// Every BeginGetHostAddresses call reuses this one delegate instance.
        /// </summary>
        static AsyncCallback sGHARequestCallback = new AsyncCallback(GHARequestCallback);
        /// <summary>
        /// An exception from EndGetHostAddresses is logged and leaves ip null, so the caller's
        /// callback still runs, with null.
        /// </summary>
        static void GHARequestCallback(IAsyncResult ar)
        {
            ResolveAddressData data = null;
            System.Net.IPAddress ip = null;
            try
            {
                data = (ResolveAddressData)ar.AsyncState;
                IPAddress[] addrList = System.Net.Dns.EndGetHostAddresses(ar);
                if (addrList != null)
                {
                    for (int i = 0; i < addrList.Length; i++)
                    {
                        if (!IPAddress.IsLoopback(addrList[i]))
                        {
                            ip = addrList[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseLogger.Warning("[NetUtils] Async GetHostAddresses GHARequestCallback Logic Error. address:{0} ex:{1}",
                    null == data ? "data.get.null" : data.address, ex.Message);
            }

            // The callback runs outside the first try so a failed lookup still reports; its own
            // exceptions are caught and logged.
            if (null != data && null != data.callback)
            {
                try
                {
                    data.callback(ip);
                }
                catch (Exception ex)
                {
                    BaseLogger.Warning("[NetUtils] Async GetHostAddresses End Callback Error. address:{0} ex:{1}",
                       data.address, ex.Message);
                }
            }
        }
        /// <summary>
        /// Calls a non-null callback once, with null on failure: on the calling thread for an IP
        /// literal or a failed start, otherwise when the lookup completes.
        /// </summary>
        public static void ResolveAddressAsync(string address, ResolveAddressCallback callback)
        {
            IPAddress ip = null;
            if (!IPAddress.TryParse(address, out ip))
            {
                ResolveAddressData data = new ResolveAddressData(address, callback);
                ip = null;

                try
                {
                    // The data travels as async state so GHARequestCallback can recover the
                    // address and callback.
                    Dns.BeginGetHostAddresses(address, sGHARequestCallback, data);
                }
                catch( Exception ex )
				{
                    BaseLogger.Warning("[NetUtils] Async GetHostAddresses Begin Error. address:{0} ex:{1}", address, ex.Message);

					ip = null;

					if (null != callback)
					{
						try
						{
                            callback(ip);
						}
						catch (Exception ex2)
						{
                            BaseLogger.Warning("[NetUtils] Async GetHostAddresses Begin Error Callback Error. address:{0} ex:{1}", address, ex2.Message);
						}
					}
				}
            }
            else
            {
                if (null != callback)
                {
                    try
                    {
                        callback(ip);
                    }
                    catch (Exception ex)
                    {
                        BaseLogger.Warning("[SN] Async ResolveAddress TryParse OK Callback Error. address:{0}, ex:{1}", address, ex.Message);
                    }
                }
            }
        }
    }
}
