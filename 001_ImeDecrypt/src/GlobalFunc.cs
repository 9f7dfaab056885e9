/*
 * Stores a token in a file beside the executable, encrypted with EncryptDES under GlobalV.Macc,
 * checks a token against a web service, and appends lines to a second file in the same folder.
 * writeToken and getToken form a pair: writeToken replaces the file with one encrypted line, and
 * getToken decrypts the last line it finds.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using StringProtection;
using Newtonsoft.Json.Linq;

namespace ImeDecrypt
{
    public class GlobalFunc
    {
        public string getToken()
        {
            // Stays empty when the file does not exist.
            string token = "";
            string filePath = GlobalV.folderPath + MethodNameHelper.MethodName(5964);
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath, Encoding.Default);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Each line overwrites the previous one, so only the file's final line is
                    // used.
                    token = line;
                }
                sr.Dispose();
                // If decryption fails, DecryptDES returns the stored text unchanged instead of
                // throwing.
                token = DesCrypto.DecryptDES(token, GlobalV.Macc);

            }
            return token;
        }
        public void writeToken(string stoken)
        {
            string filePath = GlobalV.folderPath + MethodNameHelper.MethodName(5964);
            stoken = DesCrypto.EncryptDES(stoken, GlobalV.Macc);
            // FileMode.Create truncates an existing file, so only the newest token remains.
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);

            //开始写入 
            sw.WriteLine(stoken);
            //清空缓冲区 
            sw.Flush();
            //关闭流 
            sw.Close();
            fs.Close();
        }
        public bool clarifyToken(string tk)
        {
            bool success = false;
            try
            {
                string url = MethodNameHelper.MethodName(0) + GlobalV.drawUrlroot + MethodNameHelper.MethodName(18);
                // The token is appended as is, without URL encoding.
                url += tk;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                // Timeout is in milliseconds, so one second.
                webRequest.Timeout = 1000;
                webRequest.Method = MethodNameHelper.MethodName(186);
                webRequest.ContentType = MethodNameHelper.MethodName(198);
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                String result = String.Empty;
                Encoding encoding = Encoding.GetEncoding(MethodNameHelper.MethodName(268));
                using (Stream rsps = webResponse.GetResponseStream())
                {
                    StreamReader srs = new StreamReader(rsps, encoding);
                    result = srs.ReadToEnd();
                    JObject jo = JObject.Parse(result);
                    // A missing field makes the indexer return null, and the resulting exception
                    // lands in the catch, leaving success false.
                    if (jo[MethodNameHelper.MethodName(282)].ToString() == MethodNameHelper.MethodName(312))
                    {
                        success = true;
                    }
                }
            }
            catch
            {
            }
            // False on any error, including timeouts, HTTP error statuses (GetResponse throws for
            // these) and unparseable JSON.
            return success;
        }
        public void addstring(string str1)
        {
            string filePath = GlobalV.folderPath + MethodNameHelper.MethodName(5994);
            // The true argument opens the file for appending and creates it if it is absent.
            StreamWriter sw = new StreamWriter(filePath, true);

            sw.WriteLine(str1);
            //清空缓冲区 
            sw.Flush();
            //关闭流 
            sw.Close();
        }
    }
}
