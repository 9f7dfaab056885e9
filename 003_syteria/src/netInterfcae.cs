/*
 * Reports a number of seconds to the server over an HTTP GET, once under a guest id (GlobalV.Macc)
 * and once under a user id (GlobalV.ucId). Both methods build the URL from GlobalV parts, wait up
 * to one second, read the reply as UTF-8 and parse it as JSON. Any exception is caught and
 * dropped, so callers learn nothing of the outcome.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Timers;

namespace syteria
{
	public class netInterfcae {

        public void sendLogTimeGuest(int numseconds) {
		 		  
			try {
				string url = GlobalV.httpHead;
				url += GlobalV.drawUrlroot;
				url += "/wxmdloggin/logtimeguest?";
			   
				// The id comes straight after "?" with no parameter name, and the signAndtime()
				// suffix goes last; numseconds 30 gives "...?<Macc>&time=30<suffix>".
				url = url + GlobalV.Macc + "&time=" + numseconds.ToString () + GlobalV.signAndtime ();
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create (url);
				// The timeout is in milliseconds, so a slower server throws and the empty catch
				// drops the report.
				httpWebRequest.Timeout = 1000;
				httpWebRequest.Method = "get";
				httpWebRequest.ContentType = "form/data; capastate=set";
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse ();
				string reply = string.Empty;
				Encoding encoding = Encoding.GetEncoding ("UTF-8");
				using (Stream responseStream = httpWebResponse.GetResponseStream ())
				{
					StreamReader streamReader = new StreamReader (responseStream, encoding);
					reply = streamReader.ReadToEnd ();
					JObject jObject = JObject.Parse (reply);
					if (jObject ["result"].ToString () == "yes") {
					}
				}
			} catch {
			}
		}

        public void sendLogTime(int numseconds) {
		 		  
			try {
				string url = GlobalV.httpHead;
				url += GlobalV.drawUrlroot;
				url += "/wxmdloggin/logtime?";
			   
				// This matches the guest URL but uses ucId as the id.
				url = url + GlobalV.ucId + "&time=" + numseconds.ToString () + GlobalV.signAndtime ();
				
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create (url);
				httpWebRequest.Timeout = 1000;
				httpWebRequest.Method = "get";
				httpWebRequest.ContentType = "form/data; capastate=set";
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse ();
				string reply = string.Empty;
				Encoding encoding = Encoding.GetEncoding ("UTF-8");
				using (Stream responseStream = httpWebResponse.GetResponseStream ())
				{
					StreamReader streamReader = new StreamReader (responseStream, encoding);
					reply = streamReader.ReadToEnd ();
					JObject jObject = JObject.Parse (reply);
					if (jObject ["result"].ToString () == "yes") {
					}
				}
			} catch {
			}
		}
	}
}
