/*
 * Reports a count of seconds to a server by building a POST URL from shared values in
 * GlobalClass.GlobalVeri and reading a JSON reply. One method sends it as a guest under Macc, the
 * other under ucId. Both follow the same steps and catch every exception, so callers get neither a
 * result nor an error.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Runtime.CompilerServices;
namespace syteria
{
	public class netInterfcae
	{
		/// <summary>
		/// 记录时间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void sendLogTimeGuest(int numseconds)
		{
			try
			{
				// The seconds value is written in decimal, and the signAndtime() output is
				// appended directly after it; with numseconds 30 the query ends in sec=30 followed
				// by that output.
				string url = "http://" + GlobalClass.GlobalVeri.drawUrlroot + "/main/instructuse.action?type=CK&teacherId=" + GlobalClass.GlobalVeri.Macc + "&xuesheng=guest&sec=" + numseconds.ToString() + GlobalClass.GlobalVeri.signAndtime();
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
				// The one-second timeout makes a slower server raise an exception, which the empty
				// catch absorbs.
				req.Timeout = 1000;
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				HttpWebResponse response = (HttpWebResponse)req.GetResponse();
				string strResult = string.Empty;
				Encoding encoding = Encoding.GetEncoding("utf-8");
				using (Stream stream = response.GetResponseStream())
				{
					StreamReader reader = new StreamReader(stream, encoding);
					strResult = reader.ReadToEnd();
					Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(strResult);
					// A reply that is not a JSON object, or has no message key, throws here and
					// ends the call silently.
					if (jo["message"].ToString() != "yizhuce")
					{
						bool validated = jo["message"].ToString() == "vali_succ";
					}
				}
			}
			catch
			{

			}

		}

		/// <summary>
		/// 记录时间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void sendLogTime(int numseconds)
		{
			try
			{
				// Same flow as the guest method, but it posts to cooperationLog.action with ucId
				// as the id parameter.
				string url = "http://" + GlobalClass.GlobalVeri.drawUrlroot + "/main/cooperationLog.action?type=CK&id=" + GlobalClass.GlobalVeri.ucId + "&sec=" + numseconds.ToString() + GlobalClass.GlobalVeri.signAndtime();
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
				req.Timeout = 1000;
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				HttpWebResponse response = (HttpWebResponse)req.GetResponse();
				string strResult = string.Empty;
				Encoding encoding = Encoding.GetEncoding("utf-8");
				using (Stream stream = response.GetResponseStream())
				{
					StreamReader reader = new StreamReader(stream, encoding);
					strResult = reader.ReadToEnd();
					Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(strResult);
					if (jo["message"].ToString() != "yizhuce")
					{
						bool validated = jo["message"].ToString() == "vali_succ";
					}
				}
			}
			catch
			{

			}


		}
	}
}
