/*
 * Holds process-wide values, each computed on first use and cached in a static field: the
 * executable's folder, a folder under the user's application data, the Macc value read from an
 * external command's output, and the version of a file under that folder. The caches treat an
 * empty string as not yet computed, so a lookup that comes back empty is retried on the next
 * access. signAndtime builds a signature string from an MD5 hash of a prefix string plus the
 * current Unix time in milliseconds.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Reflection;
using StringProtection;

namespace ImeDecrypt
{
    public class GlobalV
    {
        /// <summary>
        /// An empty string marks each of these caches as unfilled.
        /// </summary>
        static string gPath = "", getappPath = "", getMac = "";
        public static string ucId = "";
        public static bool getPermission = false;

        public static string folderPath
        {
            get
            {
                if (gPath != "")
                {
                    return gPath;
                }

                gPath = Assembly.GetExecutingAssembly().Location;
                FileInfo fi = new FileInfo(gPath);
                // Directory of the assembly file, without a trailing separator.
                gPath = fi.Directory.FullName;
                return gPath;
            }
        }

        public static string appPath
        {
            get
            {
                if (getappPath == "")
                {
                    getappPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + MethodNameHelper.MethodName(6014);
                }
                return getappPath;
            }
        }
        public static string Macc
        {
            get
            {
                if (getMac == "")
                {
                    try
                    {
                        // Runs an external command with no window and redirected output, so the
                        // loop below can read its lines.
                        ProcessStartInfo procStartInfo = new ProcessStartInfo(MethodNameHelper.MethodName(6094), MethodNameHelper.MethodName(6114));
                        procStartInfo.UseShellExecute = false;
                        procStartInfo.RedirectStandardInput = true;
                        procStartInfo.RedirectStandardOutput = true;
                        procStartInfo.RedirectStandardError = true;
                        procStartInfo.CreateNoWindow = true;
                        Process proc = Process.Start(procStartInfo);
                        System.IO.StreamReader reader = proc.StandardOutput;
                        string str = reader.ReadLine();
                        while (!reader.EndOfStream)
                        {
                            if (!string.IsNullOrEmpty(str))
                            {
                                str = str.Trim();
                                if (str.StartsWith(MethodNameHelper.MethodName(6126)))
                                {
                                    // For lines with the first prefix, the value is everything
                                    // from character 17 onward, trimmed.
                                    getMac = str.Substring(17).Trim();
                                    break;
                                }
                                else if (str.StartsWith(MethodNameHelper.MethodName(6162)))
                                {
                                    // Otherwise the value is what follows the first occurrence of
                                    // the separator string; the +1 skips one character, and if the
                                    // separator is absent IndexOf gives -1, so the whole line is
                                    // taken.
                                    getMac = str.Substring(str.IndexOf(MethodNameHelper.MethodName(6174)) + 1).Trim();
                                    break;
                                }
                            }
                            str = reader.ReadLine();
                        }
                        proc.Close();
                        reader.Close();
                    }
                    catch
                    {
                    }
                }
                // Stays empty if the command fails or no line matches, and the command then runs
                // again on the next read.
                return getMac;
            }
        }

        public static string signAndtime()
        {
            DateTime dtnow = DateTime.Now;
            string st = GetTimeStamp(dtnow);
            // The hash input and the returned string use the same timestamp st, so the hash and
            // timestamp in the result match.
            string sign = MethodNameHelper.MethodName(6180) + st;
            sign = GetMD5(sign);
            // The result is the first piece, the hash, the second piece, then the timestamp as
            // decimal text.
            sign = MethodNameHelper.MethodName(6226) + sign + MethodNameHelper.MethodName(6242) + st;
            return sign;
        }
        private static string GetMD5(string myString)
        {
            string s = "";
            //实例化一个md5对像
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(myString)); // 参数(myString)也是要加密的
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each of the 16 MD5 bytes is formatted with the format string from
                // MethodName(6268), and the results are concatenated.
                s += bytes[i].ToString(MethodNameHelper.MethodName(6268));
            }
            return s;
        }

        /// <summary>
        /// Assigned once at type initialisation; the drawUrlroot and CheckUpdateUrlroot properties
        /// only return them.
        /// </summary>
        static string getdrawUrlroot = MethodNameHelper.MethodName(6326);
        static string getCheckUpdateUrlroot = MethodNameHelper.MethodName(6368);

        static string localV = "";
        public static string getLocalVersion
        {
            get
            {
                if (localV == "")
                {
                    string filepath = appPath + MethodNameHelper.MethodName(6276);
                    // GetVersionInfo throws FileNotFoundException if the file is absent, and
                    // nothing here catches it.
                    FileVersionInfo ver = FileVersionInfo.GetVersionInfo(filepath);
                    // FileVersion can be null when the file has no version resource; the
                    // empty-string test then fails, so null is returned from then on.
                    localV = ver.FileVersion;
                }
                return localV;
            }
        }

        public static string drawUrlroot
        {
            get
            {
                return getdrawUrlroot;
            }

        }

        public static string CheckUpdateUrlroot
        {
            get
            {
                return getCheckUpdateUrlroot;
            }

        }

        private static string GetTimeStamp(DateTime time)
        {
            return ConvertDateTimeToInt(time).ToString();
        }
        private static long ConvertDateTimeToInt(System.DateTime time)
        {
            long t;
            DateTime st = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch is shifted to local time because DateTime.Now is local, so the difference
            // counts milliseconds since the Unix epoch.
            st = TimeZone.CurrentTimeZone.ToLocalTime(st);
            // Ticks are 100 ns each, so dividing by 10000 gives milliseconds: 1.5 s after the
            // epoch is 15,000,000 ticks, which gives 1500.
            t = (time.Ticks - st.Ticks) / 10000;//除10000调整为13位豪秒
            return t;
        }
    }
}
