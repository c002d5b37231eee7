using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Entity;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdPanl;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Controller;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Model
{
	/// <summary>
	/// Loads one ad on a worker thread in three steps: fetch the JSON, cache its images or video in
	/// isolated storage, then build the view on the UI thread into adContentGrid. SwapBuffer
	/// exchanges that grid with the one on display.
	/// </summary>
	internal class Advertising
	{
		/* Define a event of Advertising*/
		public event AdReveiceHandlerAdvertisement AdReveiceEvent = null; 
		public event AdFailedHandlerAdvertisement AdFailedEvent = null;
		public event PresentScreenHandlerAdvertisement PresentScreenEvent = null; 
		public event DismissScreenHandlerAdvertisement DismissScreenEvent = null;
		public event LeaveApplicationHandlerAdvertisement LeaveApplicationEvent = null;
		public event HideHandlerView HideView = null;

		/* Define a ad request entity */
		private AdRequestEntity adRequestEntity = null;

		/* Define a request ad time */
		private DispatcherTimer requestAdTimer = null;

		/* Define a host page for add */
		private PhoneApplicationPage hostPage = null;

		/* Define a ad controller */
		private AdController adController = null;

		/* Define a Ad content grid */
		private AdContentGrid adContentGrid = null;

		/* Define a current Ad content grid */
		private AdContentGrid currentAdContentGrid = null;

		/* Define the number of ad request */
		private int adRequestCount = 0;

		/* Define a flag of a frist show ad*/
		public bool firstShow = true;

		/* Define the number of the request ad, if request ad is full, flip */
		private int requestCount = 0;

		/* Define a flag of ad instance */
		private int adInstanceFlag = 0;
		/// <summary>
		/// Each instance takes the next count as adInstanceFlag, which prefixes its cookie file and
		/// cache folder. For example, the second instance uses "2cookier.txt" and "allyesfolder2",
		/// so instances never share files.
		/// </summary>
		private static int instanceCount = 0;

		private bool hasAd = false;

		/* Define a flag of time out */
		private bool timeOut = false;

		/* Define a timer of time out */
		private Timer outTimer = null;

		/* Define a wait handle of load Json/image in Advertising*/
		private AutoResetEvent jsonHandlerCompleteEvent = new AutoResetEvent(false);
		/// <summary>
		/// A ManualResetEvent stays set until it is reset, so DownLoadImage must Reset it after
		/// every wait or the next wait would return at once.
		/// </summary>
		private ManualResetEvent imageHandlerCompleteEvent = new ManualResetEvent(false);

		/* Define a flag of set a hide view handler event of ad */
		public bool isSetHide = false;

		/* Define a flag of EmptyAdvertising */
		private bool EmptyAdvertisingFlag = false;

		/* Define a video name */
		private string videoName = null;

		/* Define a variable of VideoAdPanl */
		private VideoAdPanl videoAdPanl = null;

		/// <summary>
		/// Create a instance of advertising.
		/// </summary>
		/// <param name="adController">A parameter is a ad controller</param>
		public Advertising(AdController adController, PhoneApplicationPage hostPage) {
			this.hostPage = hostPage;
			this.adController = adController;

			adRequestEntity = new AdRequestEntity();
			if (null == adRequestEntity)
			{
				return;
			}

			adContentGrid = new AdContentGrid();
			currentAdContentGrid = new AdContentGrid();
			instanceCount++;
			adInstanceFlag = instanceCount;
		}

		/// <summary>
		/// Init  Request Ad Timer.
		/// </summary>
		public bool Init(string[] userKey,string cacheFlag, string mode)
		{
			/* Init Request Ad Timer */
			if (!InitRequestAdTimer()) {
				return false;
			}

			/* Set request to the server ad's  parameter */
			if (!SetRequstEntity(userKey, cacheFlag, mode)) {
				return false;
			}

			// HasAd stays false until a view has been built.
			HasAd = false;

			return true;
		}

		/// <summary>
		/// A flag of the hava a object of ad.
		/// </summary>
		public bool HasAd
		{
			get
			{
				return hasAd;
			}
			set
			{
				hasAd = value;
			}
		}
		/// <summary>
		/// Gets ad's request parameter.
		/// </summary>
		/// <param name="userKey">A parameter is user key value pairs</param>
		/// <param name="cacheFlag">A parameter is ad cache flag</param>
		/// <param name="mode">A parameter is ad request mode</param>
		/// <returns>True if get successfully.</returns>
		private bool SetRequstEntity(string[] userKey, string cacheFlag, string mode) {
			/* Get a request ad parameter from ad controller  */
			if (!SetAdInfo(userKey,cacheFlag,mode)) {
				return false;
			}

			/* Get system information */
			if (!GetSystemInfo()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Set the ad's request parameter.
		/// </summary>
		/// <param name="userKey">A parameter is user key value pairs</param>
		/// <param name="catchFlag">A parameter is ad cache flag</param>
		/// <param name="mode">A parameter is ad request mode</param>
		/// <returns>True if set successfully.</returns>
		private bool SetAdInfo(string[] userKey, string catchFlag, string mode) {
			// The fixed request parameters are set once here. GetSystemInfo and
			// SetDynamicSystemInfo fill in the rest.
			adRequestEntity.M_e = "1";
			adRequestEntity.M_tm = mode;
			adRequestEntity.M_o = "6";
			adRequestEntity.M_dc = "";
			adRequestEntity.M_s = "80|480";
			adRequestEntity.M_db = AdConstants.db;
			adRequestEntity.M_bc = "000000";
			adRequestEntity.M_tc = "ffffff";
			adRequestEntity.M_to = "";
			adRequestEntity.M_cache = catchFlag;

			// userKey needs at least four entries, or this throws IndexOutOfRangeException. The
			// order is not the field order: [0] is M_p, [1] M_a, [2] M_as, [3] M_t.
			adRequestEntity.M_a = userKey[1];
			adRequestEntity.M_p = userKey[0];
			adRequestEntity.M_as = userKey[2];
			adRequestEntity.M_t = userKey[3];

			return true;
		}

		/// <summary>
		/// Get the phone's imei.
		/// </summary>
		/// <returns>Phone's imei</returns>
		private string GetImei() {
			// Each byte is left-padded to three decimal digits, so the ID is always three digits
			// per byte. For example, bytes {7, 42, 255} give "007042255".
			byte[] id = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
			string xtraData = "";
			string finalID = "";

			foreach(byte b in id) {
				xtraData = b.ToString();
				if (1 == xtraData.Length) {
					xtraData = "00" + xtraData;
				} else if (2 == xtraData.Length) {
					xtraData = "0" + xtraData;
				}
				finalID += xtraData;
			}

			return finalID;
		}
		/// <summary>
		/// Gets the phone's system information
		/// </summary>
		/// <returns>True if get sucessfully.</returns>
		private bool GetSystemInfo() {
			// Empty fields are still sent as empty query values.
			adRequestEntity.M_an = HttpUtility.UrlEncode("");
			adRequestEntity.M_co = HttpUtility.UrlEncode("");
			adRequestEntity.M_pf = HttpUtility.UrlEncode("");
			adRequestEntity.M_os = HttpUtility.UrlEncode(Environment.OSVersion.ToString());
			adRequestEntity.M_sm = "";
			adRequestEntity.M_n = "";
			adRequestEntity.M_m = GetImei();
			
			adRequestEntity.M_b = HttpUtility.UrlEncode(DeviceExtendedProperties.GetValue("DeviceManufacturer").ToString());
			
			adRequestEntity.M_mo = HttpUtility.UrlEncode(DeviceExtendedProperties.GetValue("DeviceName").ToString());

			adRequestEntity.M_op = GetOp();
			// Height comes first, matching the "80|480" order of M_s.
			adRequestEntity.M_ss = Application.Current.Host.Content.ActualHeight.ToString() + "|"
				+ Application.Current.Host.Content.ActualWidth.ToString();

			return true;
		}
		/// <summary>
		/// Maps the operator name to a fixed code. Any other name, including an empty one, gives
		/// "".
		/// </summary>
		private string GetOp() {
			string opName = "";
			string operaterName = DeviceNetworkInformation.CellularMobileOperator;
			switch (operaterName) {
				case "中国移动":
					opName = "46000";
					break;
				case "中国联通":
					opName = "46001";
					break;
				case "中国电信":
					opName = "46003";
					break;
				default:
					opName = "";
					break;
			}
			return opName;
		}
		/// <summary>
		/// Gets the phone's dynamic system information(diff time)
		/// </summary>
		/// <returns>True if get sucessfully.</returns>
		private bool SetDynamicSystemInfo() {

			// These values are read again before every request. GetSystemInfo runs only once, from
			// Init.
			adRequestEntity.M_u = GetCookier();
			adRequestEntity.M_c = "";
			adRequestEntity.M_cs = AdUtil.GetNetTypeInfo();
			adRequestEntity.M_d = HttpUtility.UrlEncode("");
			adRequestEntity.M_g = "";

			return true;
		}

		/// <summary>
		/// Gets a cookier.
		/// </summary>
		/// <returns>A cooikier</returns>
		private string GetCookier() {
			string cookierInfo = null;
			IsolatedStorageFile fileInfo = IsolatedStorageFile.GetUserStoreForApplication();
			// Only the first line of this instance's cookie file is read. A missing file gives "",
			// which tells the JSON handler to store the next Set-Cookie.
			if (fileInfo.FileExists(adInstanceFlag.ToString() + "cookier.txt")) {
				using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(adInstanceFlag.ToString() + "cookier.txt", FileMode.OpenOrCreate, fileInfo)) {
					using (StreamReader reader = new StreamReader(fileStream)) {
						cookierInfo = reader.ReadLine();
						reader.Close();
					}
					fileStream.Close();
				}
				fileInfo.Dispose();
				return cookierInfo;
			} else {
				fileInfo.Dispose();
				return "";
			}

		}

		/// <summary>
		/// Save a cookier.
		/// </summary>
		/// <param name="cookier">A parameter is a cookier</param>
		/// <returns>True if save successfully.</returns>
		private bool SaveCookier(string cookier) {
			if (null == cookier) {
				return false;
			}
			// Keeps the text between the first '=' and the first ';'. For example, "sid=abc;
			// path=/" stores "abc". If either character is missing, nothing is saved.
			int indexStart = cookier.IndexOf("=", 0);
			int indexEnd = cookier.IndexOf(";", 0);
			if (indexStart < 0 || indexEnd < 0) {
				return false;
			}
			cookier = cookier.Substring(indexStart + 1, indexEnd - indexStart - 1);
			IsolatedStorageFile MyIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
			IsolatedStorageFileStream MyFileStram = new IsolatedStorageFileStream(adInstanceFlag.ToString() + "cookier.txt",
				FileMode.OpenOrCreate,
				MyIsolatedStorage);
			using (StreamWriter writer = new StreamWriter(MyFileStram)) {
				writer.WriteLine(cookier);
				writer.Close();
			}
			MyFileStram.Close();
			MyIsolatedStorage.Dispose();
			return true;
		}

		/// <summary>
		/// Splice ad's request parameter.
		/// </summary>
		/// <returns>The spliced request parameter string.</returns>
		private string SpliceRequestParameter(bool withDb) {
			// The parameter order is fixed. withDb adds "&d=". Click reports pass false, so only
			// ad requests carry it. Values go in as they are; only the fields encoded in
			// GetSystemInfo are URL-encoded, and the caller Base64-encodes the whole string.
			StringBuilder builder = new StringBuilder();
			builder.Append("ai=");
			builder.Append(adRequestEntity.M_a);
			builder.Append("&pi=");
			builder.Append(adRequestEntity.M_p);
			builder.Append("&di=");
			builder.Append(adRequestEntity.M_d);
			builder.Append("&si=");
			builder.Append(adRequestEntity.M_sm);
			builder.Append("&im=");
			builder.Append(adRequestEntity.M_m);
			builder.Append("&m=");
			builder.Append(adRequestEntity.M_n);
			builder.Append("&ci=");
			builder.Append(adRequestEntity.M_c);
			builder.Append("&g=");
			builder.Append(adRequestEntity.M_g);
			builder.Append("&ss=");
			builder.Append(adRequestEntity.M_ss);
			builder.Append("&os=");
			builder.Append(adRequestEntity.M_os);
			builder.Append("&plf=");
			builder.Append(adRequestEntity.M_pf);
			builder.Append("&ch=");
			builder.Append(adRequestEntity.M_co);
			builder.Append("&mo=");
			builder.Append(adRequestEntity.M_mo);
			builder.Append("&mb=");
			builder.Append(adRequestEntity.M_b);
			builder.Append("&op=");
			builder.Append(adRequestEntity.M_op);
			builder.Append("&c=");
			builder.Append(adRequestEntity.M_as);
			builder.Append("&s=");
			builder.Append(adRequestEntity.M_s);
			builder.Append("&bc=");
			builder.Append(adRequestEntity.M_dc);
			builder.Append("&bg=");
			builder.Append(adRequestEntity.M_bc);
			builder.Append("&tc=");
			builder.Append(adRequestEntity.M_tc);
			builder.Append("&ul=");
			builder.Append(adRequestEntity.M_an);
			builder.Append("&t=");
			builder.Append(adRequestEntity.M_o);
			builder.Append("&e=");
			builder.Append(adRequestEntity.M_e);
			builder.Append("&tm=");
			builder.Append(adRequestEntity.M_tm);
			if (withDb) {
				builder.Append("&d=");
				builder.Append(adRequestEntity.M_db);
			}
			builder.Append("&n=");
			builder.Append(adRequestEntity.M_cs);
			builder.Append("&ct=");
			builder.Append(adRequestEntity.M_t);
			builder.Append("&sn=");
			builder.Append(adRequestEntity.M_u);
			builder.Append("&v=");
			builder.Append(HttpUtility.UrlEncode(AdConstants.version));

			return builder.ToString();
		}

		/// <summary>
		/// Downloads the ad' Json file.
		/// </summary>
		/// <returns>True if downloads successfully.</returns>
		private bool DownLoadJson() {
			// Cleared first, so every early return or timeout leaves no entity and
			// DownLoadResource fails.
			adContentGrid.AdEtity = null;
			Debug.WriteLine("---------IXRONORLog--------开始请求广告");

			HttpWebRequest request = null;
			string requestString = null;

			/* Check the network state */
			if (!AdUtil.CheckNetState()) {
				/* Network is error, so return a network is error message to ad control */
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.NetError);
				}
				return false;
			}

			/* Set ad request parameter */
			if(!SetDynamicSystemInfo()) {
					return false;
			}

			// A connection type of "0" or "1" is replaced by whatever AdUtil.GetNetGsmName
			// returns.
			if (adRequestEntity.M_cs.Equals("0") || adRequestEntity.M_cs.Equals("1")) {   
				adRequestEntity.M_cs = AdUtil.GetNetGsmName("http://ads.example/m?");      
			}

			string splice = SpliceRequestParameter(true);

			// The whole query is sent as Base64 text. Null means the encoding failed.
			requestString = AdUtil.EncodeBase64("utf-8", splice);
			if (null == requestString) {
				return false;
			}

			/* Create a connection request of ad */
			try {
				request = (HttpWebRequest)WebRequest.Create(new Uri("http://ads.example/m?" + requestString));
				request.Method = "GET";
				// With redirects off, a 3xx reply fails the OK check below and counts as no ad.
				request.AllowAutoRedirect = false;
				request.AllowReadStreamBuffering = true;

				// Reset before starting, so a previous timeout cannot cancel this request. The
				// timer below first fires after 3000 ms and then every 2000 ms until workHandler
				// disposes it. tmr_Tick and handleAdJsonResponse race on timeOut, and only the
				// first one goes on.
				timeOut = false;
				/* Set a start-up asynchronous request model, and set the call back function */
				IAsyncResult result = request.BeginGetResponse(new AsyncCallback(handleAdJsonResponse), request);

				/* Create a call back function of a for request time out,and a timer of a request time out */
				outTimer = new Timer(new TimerCallback(tmr_Tick), request, 3000, 2000);

			} catch (WebException) {
				/* Network is error, so return a network is error message to ad control */
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.NetError);
				}

				if(null != request) {
					request.Abort();
				}
				return false;
			}catch (Exception) {
				/* internal is error, so return a internal is error message to ad control */
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.InternalError);
				}

				if(null != request) {
					request.Abort();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A timer of time out.
		/// </summary>
		/// <param name="stateInfo">A parameter is a request object</param>
		private void tmr_Tick(Object stateInfo) {

			/* Only the first of time out and response ends the request */
			if (Interlocked.Exchange(ref timeOut, true) == false) {
				HttpWebRequest request = stateInfo as HttpWebRequest;
				if (null != request) {
					request.Abort();
				}
				// Releases workHandler with AdEtity still null, so the load fails and the retry
				// timer starts.
				this.jsonHandlerCompleteEvent.Set();
			}
		}

		/// <summary>
		/// Create a view of ad.
		/// </summary>
		/// <param name="base64Json">Json string</param>
		/// <returns>True if create sucessfully.</returns> 
		private bool CreateAdContentGrid(string base64Json) {
			try {
				// u is URL-decoded once here. Jump uses the decoded form, and SetReportedEntity
				// encodes it again for reports.
				adContentGrid.AdEtity = JSONHelper.Deserialize<AdvertisingEntity>(base64Json);
				adContentGrid.AdEtity.u = HttpUtility.UrlDecode(adContentGrid.AdEtity.u);
			} catch(Exception) {
				adContentGrid.AdEtity = null;
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.InternalError);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A call back function of request Json file.
		/// </summary>
		/// <param name="asyncResult">A parameter is a websit response</param>
		private void handleAdJsonResponse (IAsyncResult asyncResult) {
			/* The request is timed out and aborted, the worker has gone on */
			if (Interlocked.Exchange(ref timeOut, true)) {
				// Returning without Set is fine here, because the timeout path has already
				// signalled.
				return;
			}
			HttpWebRequest request = null;
			HttpWebResponse response = null;
			Stream receiveStream = null;
			StreamReader streamReader = null;
			string responseString = null;
			int webContentLength = 0;

			try {
				request = (HttpWebRequest)asyncResult.AsyncState;
				// Every exit from this handler must Set jsonHandlerCompleteEvent, or workHandler
				// waits forever.
				if (request.HaveResponse == false) {
					jsonHandlerCompleteEvent.Set();
					return;
				}
				/* End this request asynchronous */
				response = (HttpWebResponse)request.EndGetResponse(asyncResult);
				if (!(HttpStatusCode.OK == response.StatusCode)) {
					if (null != streamReader) {
						streamReader.Close();
					}
					if (null != response) {
						response.Close();
					}
					if (null != request) {
						request.Abort();
					}
					adContentGrid.AdEtity = null;
					jsonHandlerCompleteEvent.Set();
					return;
				}
				/* Get the response stream */
				receiveStream = response.GetResponseStream();

				/* Get header collection and web site length */
				WebHeaderCollection myHead = response.Headers;
				// The reply must carry a Content-Length that matches the buffered body. A missing
				// header reads as -1 and fails here.
				webContentLength = (int)response.ContentLength;
				if (webContentLength != receiveStream.Length) {
					if (null != streamReader) {
						streamReader.Close();
					}
					if (null != response) {
						response.Close();
					}
					if (null != request) {
						request.Abort();
					}
					adContentGrid.AdEtity = null;
					jsonHandlerCompleteEvent.Set();
					return;
				}

				// Only stores a cookie when none is saved, so the first one from the server is
				// kept.
				if (GetCookier().Equals("")) {
					SaveCookier(response.Headers["Set-Cookie"]);
				}
				/* Read the response stream */
				streamReader = new StreamReader(receiveStream);
				responseString = streamReader.ReadToEnd();
				streamReader.Close();

				/* Decoder base64 string and get the Json string */
				if (null == (responseString = AdUtil.DecodeBase64(responseString))) {
					if (null != streamReader) {
						streamReader.Close();
					}
					if (null != response) {
						response.Close();
					}
					if (null != request) {
						request.Abort();
					}
					adContentGrid.AdEtity = null;
					jsonHandlerCompleteEvent.Set();
					return;
				}
				/* Parse Json string */
				responseString = AdUtil.SplitString(responseString, ">", "<");

				/* Init a Ad object by Json string */
				CreateAdContentGrid(responseString);
				// Signalled whether or not parsing worked. On a parse failure AdEtity is null and
				// DownLoadResource returns false.
				jsonHandlerCompleteEvent.Set();
			} catch (WebException) {
				/* Network is error, so return a network is error message to ad control */
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.NetError);
				}
				if (null != streamReader) {
					streamReader.Close();
				}
				if (null != response) {
					response.Close();
				}
				if (null != request) {
					request.Abort();
				}
				adContentGrid.AdEtity = null;
				jsonHandlerCompleteEvent.Set();
				return;
			}catch (Exception) {
				/* Network is error, so return a network is error message to ad control */
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.NetError);
				}
				if (null != streamReader) {
					streamReader.Close();
				}
				if (null != response) {
					response.Close();
				}
				if (null != request) {
					request.Abort();
				}
				adContentGrid.AdEtity = null;
				jsonHandlerCompleteEvent.Set();
				return;
			}
		}

		/// <summary>
		/// Downloads a ad's resource.
		/// </summary>
		/// <returns>True if downloads successfully.</returns>
		private bool DownLoadResource() {
			// A false result makes workHandler start the retry timer and raise NetError, unless
			// the ad was empty.
			if (null == adContentGrid || null == adContentGrid.AdEtity) {
				return false;
			}

			// An empty ad is marked by ad "0" with description "0000000000". The flag stops
			// workHandler from adding NetError after EmptyAdvertisingError.
			if (adContentGrid.AdEtity.ad.Equals("0") && adContentGrid.AdEtity.x.Equals("0000000000")) {
				EmptyAdvertisingFlag = true;
				if (null != AdFailedEvent) {
					AdFailedEvent(ErrorCode.EmptyAdvertisingError);
				}
				return false;
			}
			/* Ad's type is video,download--video--image */
			if (adContentGrid.AdEtity.t.Equals("video")) {
				// Video ads load only when the network type is "2". Otherwise this fails and a
				// retry follows.
				if (!(AdUtil.GetNetTypeInfo().Equals("2"))) { // Wifi
					return false;
				}
				if (adContentGrid.AdEtity.vi.Equals("") || adContentGrid.AdEtity.pi.Equals("")) {
					return false;
				}
				// The video is fetched on every load without a cache check; only its poster image
				// uses the cache.
				if (!DownLoadImage(new Uri(adContentGrid.AdEtity.vi), adContentGrid.AdEtity.vi, "video")) {
					return false;
				}

				// The cache path is "allyesfolder" + instance flag + "//" + ad ID + "im" + the
				// segment AdUtil.SplitString takes from the URL. DownLoadImage and the producers
				// build the same name.
				if (CheckBuffer("allyesfolder" + adInstanceFlag.ToString() + "//" + adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.pi, "/"))) {
				} else { 
					if (!DownLoadImage(new Uri(adContentGrid.AdEtity.pi), adContentGrid.AdEtity.pi, "image")) {
						return false;
					}
				}
				return true;

			} else if (adContentGrid.AdEtity.t.Equals("img")) {
				if (adContentGrid.AdEtity.pi.Equals("")) {
					return false;
				}
				// When M_cache is "1", an image already in storage is reused. Otherwise it is
				// downloaded on every load.
				if (adRequestEntity.M_cache.Equals("1")) {
					/* Check the ad has a cache */
					if (CheckBuffer("allyesfolder" + adInstanceFlag.ToString() + "//" + adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.pi, "/"))) {
						/* Buffer is OK */
						return true;
					} else {
						/* Buffer is empty, so end resource to buffer */
						if (!DownLoadImage(new Uri(adContentGrid.AdEtity.pi), adContentGrid.AdEtity.pi, "image")) {
							return false;
						}
					}
					return true;
				} else {

					/* Image no  buffer, so would download res is server */
					if (!DownLoadImage(new Uri(adContentGrid.AdEtity.pi), adContentGrid.AdEtity.pi, "image")) {
						return false;
					}
					return true;
				}

			} else if (adContentGrid.AdEtity.t.Equals("txt")) {
				// Text ads need a title and a description. The icon (co) and background (bg) are
				// optional.
				if (adContentGrid.AdEtity.ti.Equals("") || adContentGrid.AdEtity.x.Equals("")) {
					return false;
				}
				if (adRequestEntity.M_cache.Equals("1")) {
					if (!adContentGrid.AdEtity.co.Equals("")) {
						if (!CheckBuffer("allyesfolder" + adInstanceFlag.ToString() + "//" + adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.co, "/"))) {
							if (!DownLoadImage(new Uri(adContentGrid.AdEtity.co), adContentGrid.AdEtity.co, "image")) {
								return false;
							}
						}

						if (!adContentGrid.AdEtity.bg.Equals("")) {
							if (!CheckBuffer("allyesfolder" + adInstanceFlag.ToString() + "//" + adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.bg, "/"))) {
								if (!DownLoadImage(new Uri(adContentGrid.AdEtity.bg), adContentGrid.AdEtity.bg, "image")) {
									return false;
								}
							}
						}
						return true;

					} else {
						if (!adContentGrid.AdEtity.bg.Equals("")) {
							if (!CheckBuffer("allyesfolder" + adInstanceFlag.ToString() + "//" + adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.bg, "/"))) {
								if (!DownLoadImage(new Uri(adContentGrid.AdEtity.bg), adContentGrid.AdEtity.bg, "image")) {
									return false;
								}
							}
							return true;
						}
					}
					return true;
				} else {
					if (!adContentGrid.AdEtity.co.Equals("")) { 
						if (!DownLoadImage(new Uri(adContentGrid.AdEtity.co), adContentGrid.AdEtity.co, "image")) {
							return false;
						}

						if (!adContentGrid.AdEtity.bg.Equals("")) { 
							if (!DownLoadImage(new Uri(adContentGrid.AdEtity.bg), adContentGrid.AdEtity.bg, "image")) {
								return false;
							}
						}
						return true;

					} else {
						if (!adContentGrid.AdEtity.bg.Equals("")) { 
							if (!DownLoadImage(new Uri(adContentGrid.AdEtity.bg), adContentGrid.AdEtity.bg, "image")) {
								return false;
							}
							return true;
						}
					}
					return true;
				}
			} else {
				// An unknown type counts as a failed load.
				return false;
			}
		}

		/// <summary>
		/// Downloads a image and saved disk.
		/// </summary>
		/// <param name="imageUri">A parameter is a url of image</param>
		/// <param name="imageName">A parameter is a name of image or video</param>
		/// <param name="type">A parameter is a type of image or video</param> 
		/// <returns>True if download and save successfully.</returns>
		private bool DownLoadImage(Uri imageUri, string imageName, string type) {

			// Blocks until handleImageResponse signals, so it must run off the UI thread.
			HttpWebRequest request = null;
			RequestState state = new RequestState();
			try {
				request = (HttpWebRequest)WebRequest.Create(imageUri);
				if (null == request) {
					return false;
				}
				state.request = request;
				request.Method = "GET";
				request.AllowReadStreamBuffering = true;

				request.BeginGetResponse(new AsyncCallback(handleImageResponse), state);
			} catch (WebException) {
				if (null != request) {
					request.Abort();
				}
				return false;
			} catch (Exception) {
				if (null != request) {
					request.Abort();
				}
				return false;
			}

			imageHandlerCompleteEvent.WaitOne();
			imageHandlerCompleteEvent.Reset();

			// A null stream means the request or response failed.
			if (null == state.streamResponse) {
				return false;
			}

			// Called before each save with the current videoName, which is null until a video has
			// been saved.
			AdUtil.AdCacheManneger("allyesfolder" + adInstanceFlag.ToString(), this.videoName);

			if (type.Equals("image")) {

				if (!SaveImageFromStream(state.streamResponse, "allyesfolder" + adInstanceFlag.ToString(), adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(imageName, "/"))) {
					return false;
				}
			} else {
				if (!SaveVideoFromStream(state.streamResponse, "allyesfolder" + adInstanceFlag.ToString(), adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(imageName, "/"))) {
					return false;
				}
			}
			if (null != request) {
				request.Abort();
			}

			return true;
		}

		/// <summary>
		/// A call back function of request image file.
		/// </summary>
		/// <param name="asyncResult">A parameter is a website response</param>
		private void handleImageResponse(IAsyncResult asyncResult) {
			// Every path must Set imageHandlerCompleteEvent, or DownLoadImage blocks forever.
			try {
				RequestState savedState = (RequestState)asyncResult.AsyncState;
				HttpWebRequest request = savedState.request;

				/* End asynchronous and log request */
				savedState.response = (HttpWebResponse)request.EndGetResponse(asyncResult);

				/* Get response stream */
				savedState.streamResponse = savedState.response.GetResponseStream();
			} catch (WebException) {
				imageHandlerCompleteEvent.Set();
				return;
			} catch (Exception) {
				imageHandlerCompleteEvent.Set();
				return;
			}
			imageHandlerCompleteEvent.Set();
		}

		/// <summary>
		/// Saves a video and saved disk.
		/// </summary>
		/// <param name="videoStream">A parameter is a stream of video</param>
		/// <param name="dir">A parameter is a dir of video</param>
		/// <param name="fileName">A parameter is a file name of video</param>
		/// <returns>True if save successfully.</returns>
		private bool SaveVideoFromStream(Stream videoStream, string dir, string fileName) {

			// The name gets a timestamp before the null check, so every call yields a new name,
			// "time#fileName". ReadVideoFromDisk reads by this name, not by the cache key.
			this.videoName = DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss") + "#" + fileName;

			if (null == videoStream) {
				return false;
			}
			/* Open isolatedStorageFile */
			using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication()) {
				/* Check directory exits */
				if (!file.DirectoryExists(dir)) {
					file.CreateDirectory(dir);
				}

				/* Delete the old file */
				try {
					if (file.FileExists(dir + "//" + this.videoName)) {
						file.DeleteFile(dir + "//" + this.videoName);
					}
				} catch (Exception) {
				}
				
				/* Open a file frame and ready write a image to file */
				IsolatedStorageFileStream fileStram = null;
				try {
					fileStram = file.CreateFile(dir + "//" + this.videoName);
				} catch (Exception) {
					videoStream.Close();
					return false;
				}
				/* Save a image to file system */
				byte[] bytes = new byte[videoStream.Length];
				videoStream.Read(bytes, 0, bytes.Length);
				videoStream.Seek(0, System.IO.SeekOrigin.Begin);
				fileStram.Write(bytes, 0, bytes.Length);
				fileStram.Close();
				videoStream.Close(); 
			}
			return true;
		}
		/// <summary>
		/// Saves a image and saved disk.
		/// </summary>
		/// <param name="imageStream">A parameter is a stream of image</param>
		/// <param name="dir">A parameter is a dir of image</param>
		/// <param name="fileName">A parameter is a file name of image</param>
		/// <returns>True if save successfully.</returns>
		private bool SaveImageFromStream(Stream imageStream, string dir, string fileName) {

			if (null == imageStream) {
				return false; 
			}

			// The save runs on the UI thread while this thread waits, so calling this from the UI
			// thread would deadlock.
			AutoResetEvent autoResetEvent = new AutoResetEvent(false);
			bool saved = false;

			/* Open isolatedStorageFile */
			using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication()) {
				/* Check directory exits */
				if (!file.DirectoryExists(dir)) {
					file.CreateDirectory(dir);
				}
				/* Delete the old file */
				if (file.FileExists(dir + "//" + fileName)) {
					file.DeleteFile(dir + "//" + fileName);
				}
				IsolatedStorageFileStream fileStram = file.CreateFile(dir + "//" + fileName);
				if (null == fileStram) {
					return false;
				}
				// BitmapImage and WriteableBitmap must be built on the UI thread. Every image is
				// stored as JPEG at quality 85, whatever its source format.
				hostPage.Dispatcher.BeginInvoke(() => {
					try {
						BitmapImage bitmap = new BitmapImage();
						bitmap.SetSource(imageStream);
						WriteableBitmap writeableBitmap = new WriteableBitmap(bitmap);
						writeableBitmap.SaveJpeg(fileStram, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 85);
						bitmap.UriSource = null;
						saved = true;
					} catch (Exception) {
					} finally {
						// Closes both streams and signals on every path, so the wait returns even
						// when decoding throws.
						fileStram.Close();
						imageStream.Close();
						autoResetEvent.Set();
					}
				});

				autoResetEvent.WaitOne();
				autoResetEvent.Close();

				/* The image can not be decoded, so delete the file and don't buffer it */
				if (!saved) {
					file.DeleteFile(dir + "//" + fileName);
				}
			}
			return saved;
		}

		/// <summary>
		/// Reads a video from disk.
		/// </summary>
		/// <param name="dir">A parameter is a file directory</param>
		/// <param name="fileName">A parameter is a file name</param>
		/// <returns>A video stream,return null if all fail.</returns>
		private Stream ReadVideoFromDisk(string dir, string fileName) {

			Stream stream = null;
			using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication()) {
				if (file.FileExists(dir + "//" + fileName)) {
					// Each call replaces videoAdPanl with a panel built on this stream.
					IsolatedStorageFileStream fileStram = file.OpenFile(dir + "//" + fileName, FileMode.Open, FileAccess.Read);
					if (null == fileStram) {
						return null;
					}

					stream = fileStram;
					if (null != videoAdPanl) {
						videoAdPanl = null;
					}
					videoAdPanl = new VideoAdPanl(stream);
					/* Close the file frame */
					fileStram.Close();
					return stream;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a image from disk.
		/// </summary>
		/// <param name="dir">A parameter is a file directory</param>
		/// <param name="fileName">A parameter is a file name</param>
		/// <returns>A bitmapImage object,return null if all fail.</returns>
		private BitmapImage ReadImageFromDisk(string dir, string fileName) {

			// Returns null when the file is not cached.
			BitmapImage imageSource = new BitmapImage();
			/* Open isolatedStorageFile */
			using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication()) {
				if (file.FileExists(dir + "//" + fileName)) {
					using (IsolatedStorageFileStream fileStram = file.OpenFile(dir + "//" + fileName, FileMode.Open, FileAccess.Read)) {
						if (null == fileStram) {
							return null;
						}

						imageSource.SetSource(fileStram);
						/* Close the file frame */
						fileStram.Close();
					}
					return imageSource;
				}
			}
			return null;
		}

		/// <summary>
		/// Sets logo to ad content view.
		/// </summary>
		private void LogoProducer() {
			BitmapImage iconImage = new BitmapImage();
			Image iconView = new Image();

			iconView.Height = 40;
			iconView.Width = 40;

			Thickness iconMagrin = new Thickness();
			// A 40x40 logo with left 440 and bottom 40 sits in the top-right corner of the 480x80
			// grid, since 440 + 40 = 480.
			iconMagrin.Left = 440;
			iconMagrin.Top = 0;
			iconMagrin.Right = 0;
			iconMagrin.Bottom = 40;
			iconView.Margin = iconMagrin;


			iconImage.UriSource = new Uri("/Com.IXRONOR.Ads.WindowsPhone7;component/SDK/Image/IXRONOR.png", UriKind.Relative);
			iconView.Stretch = Stretch.Fill;
			iconView.Source = iconImage;

			this.adContentGrid.Children.Add(iconView);
		}

		/// <summary>
		/// Sets background to ad content view.
		/// </summary>
		private bool BgProducer() {
			BitmapImage bgImage = null;
			BitmapImage defaultBgImage = null;

			Image bgView = new Image();
			Image defaultBgView = new Image();

			Thickness bgMagrin = new Thickness ();
			Thickness defaultMagrin  = new Thickness ();

			defaultBgImage = new BitmapImage ();

			// The default background is always added first, so a custom background added after it
			// is drawn on top.
			defaultBgImage.SetSource(Application.GetResourceStream(new Uri("/Com.IXRONOR.Ads.WindowsPhone7;component/SDK/Image/default_bg.png", UriKind.Relative)).Stream);

			/* Set a backgroup picture */
			defaultMagrin.Left = 0;
			defaultMagrin.Right = 0;
			defaultBgView.Width = 480;
			defaultMagrin.Top = 0;
			defaultMagrin.Bottom = 0;
			defaultBgView.Height = 80;
			defaultBgView.Margin = defaultMagrin;
			defaultBgView.Source = defaultBgImage;

			if (!adContentGrid.AdEtity.bg.Equals("")) {
				bgImage = ReadImageFromDisk("allyesfolder" + adInstanceFlag.ToString(), adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.bg, "/"));
				// If the custom background is missing, this returns before adding anything, so the
				// default background is skipped too.
				if (null == bgImage) {
					return false;
				}
				bgMagrin.Left = 0;
				bgMagrin.Bottom = 0;
				bgMagrin.Top = 0;
				bgMagrin.Right = 0;
				bgView.Width = 480;
				bgView.Height = 80;
				bgView.Margin = bgMagrin;
				bgView.Source = bgImage;
			}
			
			this.adContentGrid.Children.Add(defaultBgView);
			this.adContentGrid.Children.Add(bgView);
			return true;
		}

		/// <summary>
		/// Gets or sets a variable of VideoAdPanl.
		/// </summary>
		public Com.IXRONOR.Ads.WindowsPhone7.SDK.AdPanl.VideoAdPanl VideoAdPanl {
			get {
				return videoAdPanl;
			}
			set {
				videoAdPanl = value;
			}
		}

		/// <summary>
		/// Sets a video ad to ad content view from diskFlag.
		/// </summary>
		/// <returns>True if Set successfully.</returns>
		private bool VideoAdProducer() {
			Stream stream = null;

			stream = ReadVideoFromDisk("allyesfolder" + adInstanceFlag.ToString(), this.videoName);

			return true;
		}

		/// <summary>
		/// Sets a image ad to ad content view from disk.
		/// </summary>
		/// <returns>True if Set successfully.</returns>
		private bool ImageAdProducer() {
			BitmapImage imageSource = null;

			imageSource = ReadImageFromDisk("allyesfolder" + adInstanceFlag.ToString(), adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.pi, "/"));
			if (null == imageSource) {
				return false;
			}

			Image imageView = new Image();
			imageView.Height = 80;
			imageView.Width = 480;

			Thickness imageMagrin = new Thickness();
			imageMagrin.Left = 0;
			imageMagrin.Top = 0;
			imageMagrin.Right = 0;
			imageMagrin.Bottom = 0;
			imageView.Margin = imageMagrin;

			imageView.Source = imageSource;
			imageView.Stretch = Stretch.Fill;
			this.adContentGrid.Children.Add(imageView);

			return true;
		}

		/// <summary>
		/// Sets a icon to ad content view from disk.
		/// </summary>
		/// <returns>True if Set successfully.</returns>
		private bool IconProducer() {
			BitmapImage iconImage = null;

			iconImage = ReadImageFromDisk("allyesfolder" + adInstanceFlag.ToString(), adContentGrid.AdEtity.ad + "im" + AdUtil.SplitString(adContentGrid.AdEtity.co, "/"));
			if (null == iconImage) {
				return false;
			}

			Image iconView = new Image();
			// The margins total 10 + 60 + 410 = 480 wide and 10 + 60 + 10 = 80 high, which places
			// the icon at the left edge.
			iconView.Height = 60;
			iconView.Width = 60;

			Thickness iconMagrin = new Thickness();
			iconMagrin.Left = 10;
			iconMagrin.Top = 10;
			iconMagrin.Right = 410;
			iconMagrin.Bottom = 10;
			iconView.Margin = iconMagrin;

			iconView.Stretch = Stretch.Fill;
			iconView.Source = iconImage;

			this.adContentGrid.Children.Add(iconView);

			return true;
		}

		/// <summary>
		/// Sets a text to ad content view.
		/// </summary>
		private void TextAdProducer() {
			TextBlock titleBlock = new TextBlock();
			TextBlock descritionBlock = new TextBlock();

			Thickness titleMagrin = new Thickness();
			Thickness descMagrin = new Thickness();

			bool hasIcon = false;

			/* Set the space of title and description. */
			if(!adContentGrid.AdEtity.co.Equals("")) {  // If the ad has icon
				IconProducer();
				// With an icon, text starts at x = 80, to the right of the icon. 80 + 370 + 30 =
				// 480.
				titleBlock.Width = 370;
				titleMagrin.Left = 80;
				
				descritionBlock.Width = 370;
				descMagrin.Left=80;
				descMagrin.Right = 30;
				titleMagrin.Right = 30;
				hasIcon = true;

			} else { 

				titleBlock.Width = 450;
				titleMagrin.Left = 15;
				
				descritionBlock.Width = 450;
				descMagrin.Left=15;
				descMagrin.Right = 30;
				titleMagrin.Right = 30;
			}
			
			// The title fills the top 40 px and the description the bottom 40 px.
			descMagrin.Top = 40;
			descMagrin.Bottom = 0;
			descritionBlock.Height = 40;
			titleBlock.Height = 40;

			titleMagrin.Top = 0;
			titleMagrin.Bottom = 40;
			titleBlock.Margin = titleMagrin;
			descritionBlock.Margin = descMagrin;
			
			titleBlock.FontSize = 24;
			titleBlock.Foreground = new SolidColorBrush(Colors.White);

			descritionBlock.Foreground = new SolidColorBrush(Colors.White);
			descritionBlock.FontSize = 18;
			titleBlock.Text = adContentGrid.AdEtity.ti;
			/* Is is look for a chinese ? */
			if (AdUtil.ChinaLength(adContentGrid.AdEtity.x) >= 20) {
				int chinaOffset = (int)AdUtil.ChinaOffset(adContentGrid.AdEtity.x);
				adContentGrid.AdText = new AdTextSlide(adContentGrid, adContentGrid.AdEtity.x.Substring(0, chinaOffset + 1), adContentGrid.AdEtity.x.Substring(chinaOffset + 1, adContentGrid.AdEtity.x.Length - chinaOffset - 1), hasIcon);
			} else {
				descritionBlock.Text = adContentGrid.AdEtity.x;
				this.adContentGrid.Children.Add(descritionBlock);
			}
			this.adContentGrid.Children.Add(titleBlock);
		}

		/// <summary>
		/// Sets a ad content to ad content view.
		/// </summary>
		/// <returns>True if Set successfully.</returns>
		private bool AdContentProducer() {
			AutoResetEvent autoResetEvent = new AutoResetEvent(false);

			// The whole view is built on the UI thread while the worker waits. Children added
			// later draw on top, so the background comes first and the logo last.
			hostPage.Dispatcher.BeginInvoke( () => {
				this.adContentGrid.Height = 80;
				this.adContentGrid.Width = 480;
				Thickness magrins = new Thickness ();
				magrins.Left= 0;
				magrins.Top = 0;
				magrins.Right= 0;
				magrins.Bottom = 0;

				this.adContentGrid.Margin = magrins;

				/* Add back ground picture */
				BgProducer ();

				/* Add a picture to Ad content grid */
				if (adContentGrid.AdEtity.t.Equals("img")) {
					ImageAdProducer();
					/* Add a logo to Ad content grid */
					LogoProducer();
				}
				/* Add a text to Ad content grid */
				if (adContentGrid.AdEtity.t.Equals("txt")) {
					TextAdProducer();
					/* Add a logo to Ad content grid */
					LogoProducer();
				}
				/* Add a video to Ad content grid */
				if (adContentGrid.AdEtity.t.Equals("video")) {
					// Video ads also show the poster (pi) through ImageAdProducer.
					VideoAdProducer();
					ImageAdProducer();
					/* Add a logo to Ad content grid */
					LogoProducer();
				}
				autoResetEvent.Set();
			});

			autoResetEvent.WaitOne();
			autoResetEvent.Close();
			autoResetEvent.Dispose();

			// Returns true whatever the producers returned.
			return true;
		}
		/// <summary>
		/// Check a ad's resource has a buffer.
		/// </summary>
		/// <param name="fileName">A parameter is a file name</param>
		/// <returns>True if has a buffer.</returns>
		private bool CheckBuffer(string fileName) {
			IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
			if (file.FileExists(fileName)) {
				file.Dispose();
				return true;
			} else {
				file.Dispose();
				return false;
			}
		}

		/// <summary>
		/// Init  Request Ad Timer.
		/// </summary>
		/// <returns>True if initials successfully.</returns>
		private bool InitRequestAdTimer() {

			requestAdTimer = new DispatcherTimer();
			if (null == requestAdTimer) {
				return false;
			}
			// The retry fires once per Start, because the handler stops the timer.
			requestAdTimer.Interval = TimeSpan.FromSeconds(5);
			requestAdTimer.Tick += new EventHandler(requestAdTimerHandler);
			return true;
		}

		/// <summary>
		/// A request ad time call back function
		/// </summary>
		/// <param name="sender">A parameter is a transact object</param>
		/// <param name="e">A parameter is a EventAegs object</param>
		private void requestAdTimerHandler(object sender, EventArgs e) {
			// Stops the timer and starts a fresh worker thread for the next load.
			hostPage.Dispatcher.BeginInvoke(() => {
				requestAdTimer.Stop();
				ProducerNextAdvertisement();
			});
		}

		/// <summary>
		/// Start a request ad timer
		/// </summary>
		private void StartRequestAdTimer() {
			/* Record the number of times to request an ad, if more than two times to start the timer */
			adRequestCount++;
			// The timer starts on every call. adRequestCount only cycles between 0 and 1.
			if (!(adRequestCount < 2)) {
				adRequestCount = 0;
			}
			
			if (null == requestAdTimer) {
				return;
			}
			requestAdTimer.Start();
		}

		/// <summary>
		/// Stop a request ad timer.
		/// </summary>
		private void StopRequestAdTimer() {
			if (null == requestAdTimer) {
				return;
			}
			requestAdTimer.Stop();
		}

		/// <summary>
		/// Start to load a ad.
		/// </summary>
		public void StartLoadAd() {
			// The load runs on its own thread because it blocks on network and UI waits.
			Thread workThread = new Thread(new ThreadStart(workHandler));
			workThread.Start();
		}
		public void workHandler() {
			/* Download a ad' Json file */ 
			if (!DownLoadJson()) {
				/* Set a time starter  */
				hostPage.Dispatcher.BeginInvoke(() => {
					StartRequestAdTimer();
				});
				return;
			}
			// Released by the response handler or by the timeout. The timeout timer is disposed
			// only after this, so it stops ticking.
			jsonHandlerCompleteEvent.WaitOne();
			jsonHandlerCompleteEvent.Reset();
			outTimer.Dispose();

			/* Download a ad' resource */
			if (!DownLoadResource()) {
				/* Set a time starter  */
				hostPage.Dispatcher.BeginInvoke(() => {
					StartRequestAdTimer();
				});
				if (!EmptyAdvertisingFlag) {/* Ad is empty,don't call back  */
					if (null != AdFailedEvent) {
						AdFailedEvent(ErrorCode.NetError);
					}
				}
				// Cleared so the next failed load raises NetError again.
				EmptyAdvertisingFlag = false;
				return;
			}
			/* Construct a view of Ad, and excute call back function of ad control */
			if (AdContentProducer()) {
				// AdReveiceEvent is raised on the worker thread, not the UI thread.
				this.HasAd = true;
				if (null != AdReveiceEvent) {
					AdReveiceEvent();
				}
			}

			// AdShow runs after every load for as long as firstShow stays true.
			if (firstShow)
			{
				hostPage.Dispatcher.BeginInvoke(()=>{
					adController.AdShow();
				});
			}
		}
		/// <summary>
		/// Flip current grid view and buffer grid view.
		/// </summary>
		public AdContentGrid SwapBuffer() {
			// Double buffering: the grid just built becomes current, and the one shown before
			// becomes the target of the next load.
			AdContentGrid acg = null ;
			acg = adContentGrid;
			adContentGrid = currentAdContentGrid;
			currentAdContentGrid = acg;
			return currentAdContentGrid;
		}

		/// <summary>
		/// Start to load a advertisement.
		/// </summary>
		public void ProducerNextAdvertisement() {
			Thread workThread = new Thread(new ThreadStart(workHandler));
			workThread.Start();
		}
		/// <summary>
		/// Jump to a web page,market place or call a phone.
		/// </summary>
		/// <returns>The kind of jump that was made, -1 if the type is unknown.</returns>
		public int Jump() {
			// Returns 0 for browser, 1 for download, -2 for call and -1 for any other value, which
			// still opens the web page. currentAdContentGrid.AdEtity must not be null.
			if (currentAdContentGrid.AdEtity.mt.Equals("browser")) {
				this.JumpWebPage(currentAdContentGrid.AdEtity);
				return 0; // Open  URL Flag
			} else if (currentAdContentGrid.AdEtity.mt.Equals("download")) {
				this.JumpMarketPlace(currentAdContentGrid.AdEtity);
				return 1; //Open Application Flag
			} else if (currentAdContentGrid.AdEtity.mt.Equals("call")) {
				this.JumpCall(currentAdContentGrid.AdEtity);
				return -2;
			} else {
				this.JumpWebPage(currentAdContentGrid.AdEtity);
				/* Error */
				return -1;
			}
		}

		/// <summary>
		/// Jump to a web page.
		/// </summary>
		private void JumpWebPage(AdvertisingEntity currentAdvertEntity) {
			/* Access to clicking on reports of resource */
			string reportString = SetReportedEntity(currentAdvertEntity);
			// The click URL joins what AdUtil.SplitString takes from ac with the Base64 report
			// string. The page load itself serves as the click report, so InfoReport is not called
			// here.
			string adUrl = AdUtil.SplitString(currentAdvertEntity.ac, "?", 0) + AdUtil.EncodeBase64("utf-8", reportString);

			/* SDK offer a popup container work  */
			if (null != PresentScreenEvent){
				PresentScreenEvent();
			}
			PopupCotainer pc = new PopupCotainer(hostPage, adController);
			pc.DismissScreenEvent += new Com.IXRONOR.Ads.WindowsPhone7.SDK.Util.DismissScreenHandlerAdvertisement(pc_DismissScreenEvent);
			pc.Show(new WebBrowserPanl(adUrl));
		}

		private void pc_DismissScreenEvent(PopupCotainer sender)
		{
			if (null != DismissScreenEvent){
				DismissScreenEvent();
			}
			// Unsubscribed so the popup holds no reference back to this instance.
			sender.DismissScreenEvent -= pc_DismissScreenEvent;
			sender = null;
		}

		/// <summary>
		/// Dail a phone
		/// </summary>
		private void JumpCall(AdvertisingEntity currentAdvertEntity) {
			/* Access to clicking on reports of resource */
			if (null != LeaveApplicationEvent) {
				LeaveApplicationEvent();
			} 
			PhoneCallTask phoneCallTask = new PhoneCallTask();
			// The number comes from u, split on "/".
			string number = AdUtil.SplitString(currentAdvertEntity.u, "/");
			phoneCallTask.PhoneNumber = number;
			// Errors from the task are ignored, and the click is still reported.
			try {
				phoneCallTask.Show();
			} catch (Exception) {
			}
			/* Access to click reports of message to ad controller */
			InfoReport(currentAdvertEntity);
		}


		/// <summary>
		/// Jump to a market place.
		/// </summary>
		private void JumpMarketPlace(AdvertisingEntity currentAdvertEntity) {
			/* Access to clicking on reports of resource */
			if (null != LeaveApplicationEvent) {
				LeaveApplicationEvent();
			} 
			MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
			// The application ID comes from u, split on "/".
			string applicationID = AdUtil.SplitString(currentAdvertEntity.u, "/");

			marketplaceDetailTask.ContentIdentifier = applicationID;
			marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;

			try {
				marketplaceDetailTask.Show();
			} catch (Exception) {
			}
			/* Access to click reports of message to ad controller */
			InfoReport(currentAdvertEntity);
		}
		/// <summary>
		/// Service advertising to advantage click.
		/// </summary>
		/// <returns>False if the network is not available.</returns>
		private bool InfoReport(AdvertisingEntity currentAdvertEntity) {

			HttpWebRequest request = null;
			if (!AdUtil.CheckNetState()) {
				return false;
			}

			try {
				string repoortString = SetReportedEntity(currentAdvertEntity);
				// Reports from the call and download paths add "&nf=1". The browser path does not.
				string reportedStirng = AdUtil.SplitString(currentAdvertEntity.ac, "?", 0) + AdUtil.EncodeBase64("utf-8", repoortString + "&nf=1");
				request = (HttpWebRequest)WebRequest.Create(new Uri(reportedStirng));

				request.Method = "GET";
				RequestState state = new RequestState();
				state.request = request;
				/* Set a start-up asynchronous request model, and set the call back function */
				IAsyncResult result = request.BeginGetResponse(new AsyncCallback(handleReportResponse), state);

			} catch (WebException) {
			} catch (Exception) {
			}
			// Returns true even if the request could not be started. The report runs
			// fire-and-forget.
			return true;
		}

		/// <summary>
		/// A call back function of report ad.
		/// </summary>
		/// <param name="asyncResult">A parameter is a websit response</param>
		private void handleReportResponse (IAsyncResult asyncResult) {

			try {
				RequestState savedState = (RequestState)asyncResult.AsyncState;
				HttpWebRequest request = savedState.request;

				/* End asynchronous and log request */
				savedState.response = (HttpWebResponse)request.EndGetResponse(asyncResult);

				/* Get response stream */
				savedState.streamResponse = savedState.response.GetResponseStream();

				// The body is discarded, since only the request itself matters.
				savedState.streamResponse.Close();
				savedState = null;

			} catch (WebException) {

			} catch (Exception) {

			}
		}

		/// <summary>
		/// Set a entity'value to report.
		/// </summary>
		/// <returns>The report parameter string.</returns>
		private string SetReportedEntity(AdvertisingEntity currentAdvertEntity) {
			string splice = null;

			splice = AdUtil.SplitString(currentAdvertEntity.ac, "?");

			// The report is the ac parameters after SplitRedundancyString, then the request
			// parameters without "&d=", then u URL-encoded.
			splice = AdUtil.SplitRedundancyString(splice, "&rf=", "&a=");
			splice = splice + "&" + SpliceRequestParameter(false) + "&u=" + HttpUtility.UrlEncode(currentAdvertEntity.u);

			return splice;
		}
	}

}
