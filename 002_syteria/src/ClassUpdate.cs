/*
 * Checks a web service for a newer plugin build, offers it to the user and downloads the chosen
 * file, and keeps an encrypted "remind again after" date in a text file. checkUpdate sends the
 * installed DLL's file version to the service and reads its JSON reply; if an update should be
 * shown, it opens an alert, then a save dialog, then Download. updatealertDate writes a date three
 * days ahead; getUpdate reads it back, and checkUpdateDate compares it with the current time to
 * decide whether checking is due. Errors are mostly swallowed, so failures stay silent.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using GlobalClass;
using Newtonsoft.Json.Linq;

namespace syteria
{
    public class ClassUpdate
    {


        /// <summary>
        /// Cached version string; empty means it has not been read yet.
        /// </summary>
        private string MyVersionNo = "";
        /// <summary>
        /// 当前软件的版本号  版本号的格式是以.分隔的结构，如1.1.1.3，要求自左向右对应递加
        /// </summary>
        private string GetMyVersionNo
        {
            get
            {
                // The file version is read from disk only on first access and reused afterwards.
                if (MyVersionNo == "")
                {
                    string filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                 + @"\Autodesk\ApplicationPlugins\SolriRix.bundle\Contents\SolriRix.dll";

                    System.Diagnostics.FileVersionInfo myFile = System.Diagnostics.FileVersionInfo.GetVersionInfo(filename);
                    MyVersionNo = myFile.FileVersion;
                }
                return MyVersionNo;
            }
        }



        public void checkUpdate()
        {
            try
            {

                string checkurl = GlobalVeri.CheckUpdateUrlroot + @"api/UpdatePlugin/PluginZ1?version=";
                checkurl += GetMyVersionNo;
                HttpWebRequest request = WebRequest.Create(checkurl) as HttpWebRequest;
                // A 1000 ms timeout; a slow or unreachable server throws, and the catch below
                // drops it without any message.
                request.Timeout = 1000;
                request.Method = "get";
                request.ContentType = "application/json";
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                Stream stream = response.GetResponseStream();//接收信息
                string s = string.Empty;  //存取服务器返回信息


                Encoding encoding = Encoding.GetEncoding("utf-8");
                using (StreamReader reader = new StreamReader(stream, encoding))   //对象初始化
                {
                    s = reader.ReadToEnd();

                    JObject resp = JObject.Parse(s);
                    // The comparison ignores case, so "True" and "true" both pass.
                    if (resp["result"].ToString().ToLower() == "true")
                    {
                        var result = resp["responses"];
                        var rEnable = result["enable"].ToString();
                        // Skip when the reply says the plugin is disabled ("0") and isnew is
                        // anything other than "false". For example, isnew "true" with enable "0"
                        // returns here, while isnew "false" with enable "0" goes on to the next
                        // check.
                        if (result["isnew"].ToString() != "false" & rEnable == "0")
                        {
                            return;
                        }
                        // An isnew of "0" also means nothing to offer; any other value reaches the
                        // alert.
                        if (result["isnew"].ToString() == "0")
                        {
                            return;
                        }
                        syteria.General.FormUpdateAlert alert = new syteria.General.FormUpdateAlert(result);
                        if (alert.ShowDialog() == DialogResult.OK)
                        {
                            var vname = result["filename"].ToString();
                            var url = result["newmanual"].ToString();
                            SaveFileDialog saveFile = new SaveFileDialog();

                            // The suggested name is the server's filename plus ".dll"; the user
                            // may change the folder or name.
                            saveFile.FileName = vname + @".dll";
                            saveFile.Filter = "dll files (*.dll)|*.dll|All files (*.*)|*.*";
                            if (saveFile.ShowDialog() == DialogResult.OK)
                            {
                                if (!Download(url, saveFile.FileName))
                                {
                                    MessageBox.Show("下载更新失败！");
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        bool Download(string _url, string _savePath)
        {
            // Downloads into a temp subfolder beside the target, so an interrupted transfer never
            // leaves a partial file at the chosen path.
            string path = Path.GetDirectoryName(_savePath) + @"\temp\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The temp name is the target's file name plus another ".dll", so "a.dll" is staged as
            // "a.dll.dll".
            string tempPath = path + @"\" + Path.GetFileName(_savePath) + ".dll";
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            try
            {
                using FileStream fs = new FileStream(tempPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(_url);
                using HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();
                Stream stream = httpRes.GetResponseStream();
                byte[] buffer = new byte[1024];
                int length = stream.Read(buffer, 0, buffer.Length);
                // Copies in 1 KB chunks until Read returns 0, which marks the end of the response.
                while (length > 0)
                {
                    fs.Write(buffer, 0, length);
                    length = stream.Read(buffer, 0, buffer.Length);
                }
                fs.Close();
                stream.Close();
                //下载完毕后重命名文件（另存对话框已确认覆盖同名文件）
                if (File.Exists(_savePath))
                {
                    File.Delete(_savePath);
                }
                File.Move(tempPath, _savePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 是否更新
        /// </summary>
        /// <returns></returns>
        public bool checkUpdateDate()
        {
            DateTime now = DateTime.Now;
            DateTime date = DateTime.Now;
            // If parsing fails, date becomes DateTime.MinValue, the difference is negative, and
            // the method returns true.
            DateTime.TryParse(this.getUpdate(), out date);
            // Days counts whole days only. With a stored date three days ahead, checking stays off
            // until less than 24 hours remain. A missing file yields the current time, so the
            // difference is 0 and checking is due.
            if (date.Subtract(now).Days > 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 写入文件
        /// </summary>
        public void updatealertDate()
        {
            try
            {
                string filename = GlobalVeri.appPath + @"checkupdate.txt";

                DateTime now = DateTime.Now;
                // ToString uses the current culture; the DateTime.TryParse in checkUpdateDate
                // reads it back with that culture.
                string updatedate = now.AddDays(3).ToString();

                CryptoHelper crypto = new CryptoHelper();
                // FileMode.Create replaces any earlier date instead of appending to it.
                FileStream fs = new FileStream(filename, FileMode.Create);
                updatedate = crypto.Encrypt(updatedate);
                byte[] data = System.Text.Encoding.Default.GetBytes(updatedate);//将要写入的字符串转换为byte类型的数据
                fs.Write(data, 0, data.Length);//开始写入
                fs.Flush();//清空缓冲区
                fs.Close();
            }
            catch { }
        }

        public string getUpdate()
        {
            string result = "";
            try
            {
                string filename = GlobalVeri.appPath + @"checkupdate.txt";
                if (File.Exists(filename))
                {
                    using StreamReader sr = new StreamReader(filename, System.Text.Encoding.Default);
                    // Only the first line holds the encrypted date.
                    result = sr.ReadLine();
                    CryptoHelper crypto = new CryptoHelper();
                    result = crypto.Decrypt(result);
                    sr.Dispose();
                }
                else
                {
                    result = DateTime.Now.ToString();
                }
            }
            catch
            {
            }
            return result;
        }
    }

}
