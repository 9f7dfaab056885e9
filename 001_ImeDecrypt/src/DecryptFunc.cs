/*
 * Decrypts encrypted drawing files whose first line is a JSON header and whose remainder is AES
 * ciphertext, fetching the per-drawing keys from a web service. The data flows through shared
 * drawingAesInfo objects: getIdkey reads drawingId, enterpriseId and version from each file's
 * header, getKey sends those ids to the server and stores the returned keys in aesId, and
 * DecryptFile then uses that key and extension. DecryptFile loads the whole file into memory,
 * skips the header line and decrypts the rest in 1024-byte chunks. It writes the output as a new
 * file in the destination folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace ImeDecrypt
{
    public static class ClassExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsContain(this System.Windows.Forms.ListView lv1,int columnIndex, string content)
        {
            bool bDuplicated = false;
            foreach (System.Windows.Forms.ListViewItem lvi in lv1.Items)
            {
                if (lvi.SubItems[columnIndex].Text == content)
                {
                    bDuplicated = true;
                    break;
                }
            }
            return bDuplicated;
        }

    }

    public class DecryptFunc
    {
        /// <summary>
        /// 获取解密的key
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getKey(List<drawingAesInfo> drawingIds)
        {
            try
            {
                var gFunc = new GlobalFunc();
                string token = gFunc.getToken();
                // Ids and enterprise ids are sent as comma-joined lists; for drawings A
                // (enterprise E1) and B (E2) the query becomes drawingId=A,B&enterpriseId=E1,E2.
                string url = "http" + GlobalV.drawUrlroot + "ime/v1/drawing/getDrawingAesInfo?drawingId=";
                foreach (var d in drawingIds)
                {
                    url += d.drawingId + ",";
                }
                // Drops the trailing comma left by the loop above.
                url = url.Remove(url.Length - 1);
                url += "&enterpriseId=";
                foreach (var d in drawingIds)
                {
                    url += d.enterpriseId + ",";
                }
                url = url.Remove(url.Length - 1);
                url += "&token=" + token;
                url += "&ut=" + GlobalV.ucId + GlobalV.signAndtime();
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                // One-second timeout; a slow server surfaces as a WebException handled below.
                request.Timeout = 1000;
                request.Method = "GET";
                request.ContentType = "application/json";
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();

                string str = string.Empty;//定义一个空字符串

                Encoding encoding = Encoding.GetEncoding("UTF-8");//编码
                System.IO.Stream resStream = response.GetResponseStream();
                using (System.IO.StreamReader sr = new System.IO.StreamReader(resStream, encoding))
                {
                    str = sr.ReadToEnd();//读结尾

                    Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(str);
                    // A server code of "1" is passed straight back as the string "1" without
                    // touching any key.
                    if (jo["code"].ToString() == "1")
                    {
                        return "1";
                    }
                    // Any code other than "0" or "1" still falls through to "SUCCESS" with no keys
                    // filled in.
                    if (jo["code"].ToString()=="0")
                    {
                        List<Newtonsoft.Json.Linq.JToken> results = jo["result"].ToList();
                        if (results.Count > 0)
                        {
                            foreach (var item in results)
                            {
                                string drawId = item["drawingId"].ToString();
                                string key = item["docencrykey"].ToString();
                                for (int i = 0; i < drawingIds.Count; i++)
                                {
                                    var d = drawingIds[i];
                                    // Keys are matched back to entries by drawingId, so every
                                    // entry sharing that id receives the same key, and entries the
                                    // server omits keep their previous aesId.
                                    if (d.drawingId.Equals(drawId))
                                    {
                                        d.aesId = key;
                                    }
                                }
                            }
                        }
                    }
                }
                return "SUCCESS";

            }
            catch (System.Net.WebException ex)
            {
                // A WebException whose message contains this text becomes "Timeout"; other web
                // errors return their message. Exceptions of other types, such as a malformed JSON
                // reply, are not caught here.
                if(ex.Message.Contains("超时"))
                {
                    return "Timeout";
                }
                return ex.Message;
            }         
        }

        /// <summary>
        /// 获取图纸Id
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void getIdkey(List<drawingAesInfo> lstdaes)
        {
            // Each entry is handled in its own try, so a missing file or bad header leaves that
            // entry's fields unchanged and the loop moves on.
            for (int i = 0; i < lstdaes.Count; i++)
            {
                try
                {
                    var drawInfo = lstdaes[i];
                    string filePath = drawInfo.originalfile;
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                    if (fileInfo.Exists)
                    {
                        System.IO.StreamReader stream = new System.IO.StreamReader(filePath);
                        try
                        {
                            // Only the first line is parsed; it must be a JSON object with
                            // version, drawingId and enterpriseId, and its version value becomes
                            // the output file extension.
                            string data = stream.ReadLine();
                            Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(data);
                            string extension = jo["version"].ToString();
                            string drawingId = jo["drawingId"].ToString();
                            string enterpriseId = jo["enterpriseId"].ToString();
                            drawInfo.drawingId = drawingId;
                            drawInfo.enterpriseId = enterpriseId;
                            drawInfo.extension = extension;
                        }
                        finally
                        {
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
                catch
                {
                }
                
            }
        }

        /// <summary>
        /// 解密文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DecryptFile(string encryFile,string key,string extension,string decryPath)
        {
            bool result = false;
            System.IO.FileInfo fi = new System.IO.FileInfo(encryFile);
            System.IO.Stream stream = FileToStream(encryFile);
            // The output name is the input name without its extension; for "C:\a\plan.enc" with
            // extension "dwg" and decryPath "D:\out", StreamToFile writes "D:\out\plan.dwg".
            result = StreamToFile(stream, fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length), key, extension, decryPath);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static System.IO.Stream FileToStream(string fileName)
        {
            // 打开文件
            System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // 读取文件的 byte[]
            byte[] bytes = new byte[fileStream.Length];
            // The whole file is held in memory so that StreamToFile can seek freely after reading
            // the header.
            fileStream.Read(bytes, 0, bytes.Length);
            fileStream.Close();
            // 把 byte[] 转换成 Stream
            System.IO.Stream stream = new System.IO.MemoryStream(bytes);
            return stream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool StreamToFile(System.IO.Stream stream, string fileName,string keyv,string exten,string destPath)
        {
            try
            {
                // The StreamReader buffers ahead, which moves the stream position past the header,
                // so the Seek below resets it explicitly.
                System.IO.StreamReader sr = new System.IO.StreamReader(stream);
                string fileinfo = sr.ReadLine();
                byte[] title = Encoding.Default.GetBytes(fileinfo);
                // The header's byte length under Encoding.Default, plus one byte for the line
                // terminator, gives the offset where the ciphertext begins.
                stream.Seek(title.Length+1, System.IO.SeekOrigin.Begin);
                byte[] bytes = GetAesKey(keyv);
                // 把 byte[] 写入文件
                fileName = destPath+"\\" + fileName + "." + exten;
                System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
                // 1024 is a multiple of the 16-byte AES block, and ECB decrypts each block on its
                // own, so decrypting chunk by chunk yields the same bytes as decrypting the whole
                // body at once.
                byte[] data = new byte[1024];
                int readLen = stream.Read(data, 0, 1024);
                while (readLen > 0)
                {
                    // If the final chunk's length is not a multiple of 16, Decrypt returns null,
                    // Write throws, and the catch turns that into a false result.
                    byte[] v = Decrypt(data.Take(readLen).ToArray(), bytes);
                    bw.Write(v);
                    readLen = stream.Read(data, 0, 1024);
                }
                bw.Close();
                fs.Close();
                return true;
            }
            catch
            {
                // Any failure, including an empty key rejected by GetAesKey, is reported only as
                // false.
                return false;
            }      
        }

        /// <summary>
        /// 文件解密
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] Decrypt(byte[] toDecryptArray, byte[] keyArray)
        {
            try
            {
                using (var aes = new System.Security.Cryptography.AesCryptoServiceProvider())
                {
                    aes.Key = keyArray;
                    // ECB with no padding means the output length equals the input length and the
                    // input must be a whole number of 16-byte blocks.
                    aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                    aes.Padding = System.Security.Cryptography.PaddingMode.None;
                    using (var cTransform = aes.CreateDecryptor())
                    {
                        var fByte = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                        aes.Clear();
                        return fByte;
                    }
                }
            }
            catch
            {
                // Callers receive null instead of an exception when the key or the block length is
                // rejected.
                return null;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] GetAesKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "不得为空");
            }
            // The key string is hashed with SHA-1 over its ASCII bytes rather than being used
            // directly as key material.
            var sha1CSP = System.Security.Cryptography.SHA1.Create();
            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            byte[] keyHash = sha1CSP.ComputeHash(keyBytes);

            if (keyHash.Length < 16)
            {
                byte[] newKeyBytes = new byte[16];
                Array.Copy(keyHash, newKeyBytes, 16);
                return newKeyBytes;
            }
            // SHA-1 yields 20 bytes, so this branch keeps the first 16, giving a 128-bit AES key.
            if (keyHash.Length > 16)
            {
                return keyHash.Take(16).ToArray();
            }
            return keyHash;
        }
    }

    /// <summary>
    /// Per-drawing record carried between the steps: originalfile is supplied by the caller,
    /// getIdkey fills drawingId, enterpriseId and extension, and getKey fills aesId.
    /// </summary>
    public class drawingAesInfo
    {
        private int lvIndex;
        public int listviewIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lvIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                lvIndex = value;
            }
        }
        private string drawId;
        public string drawingId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return drawId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                drawId = value;
            }
        }
        private string entpId;
        public string enterpriseId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entpId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                entpId = value;
            }
        }
        private string aId;
        public string aesId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return aId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                aId = value;
            }
        }
        private string exten;
        public string extension
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return exten;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                exten = value;
            }
        }
        private string originalFile;
        public string originalfile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return originalFile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                originalFile = value;
            }
        }

    }
}
