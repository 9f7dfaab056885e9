/*
 * Gets the current Beijing time over the network in two independent ways, and both return the same
 * fixed fallback date on any failure. GetBeijingTime downloads a web page over HTTP and cuts the
 * year, month, day, hour, minute and second out of its text, using marker words and Chinese unit
 * characters. DataStandardTime asks wininet whether a connection exists, then tries time servers
 * on TCP port 13 in a fixed order. It reads one reply, parses its second and third space-separated
 * fields as date and time, and adds eight hours. The methods share no state and can be called in
 * any order.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace syteria
{
    /// <summary>
    /// 公共函数类(2015年10月30)
    /// </summary>
    public class UtilityOther
    {
        #region 获取北京时间

        //(暂)确定网络层开启状态
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// (网络方式)获取北京时间（等同DataStandardTime()）
        /// </summary>
        public static DateTime GetBeijingTime()
        {
            // Both are declared outside the try so the finally block can release whatever was
            // created before a failure.
            WebRequest wrt = null; //无请求
            WebResponse wrp = null; //无响应
            
            //无异常错误发生
            try
            {
                //创建HTTP请求
                wrt = WebRequest.Create("http://www.baidu.com");
                
                //获取或设置用于对向 Internet 资源的请求进行身份验证的网络凭据
                wrt.Credentials = CredentialCache.DefaultCredentials;
                
                //获取对 Internet 请求的响应
                wrp = wrt.GetResponse();
                
                //获取在请求响应中接收的原始流
                //定义（字符编码）读取器
                StreamReader sr = new StreamReader(wrp.GetResponseStream(), Encoding.UTF8);
                
                //(可能的Html响应读取)，不要直接用wrp.GetResponseStream()获取数据,因为有些页面可能会报错
                String code = sr.ReadToEnd();
                // The finally block also closes wrp, which covers the paths where an exception
                // skips this line.
                sr.Close();
                wrp.Close();

                // Each offset is the marker word's length plus two: "year" has four letters, so if
                // it sits at index 40, yearStart is 46.
                int yearStart = code.IndexOf("year") + 6;
                int monthStart = code.IndexOf("month") + 7;
                int dayStart = code.IndexOf("day") + 5;
                int hourStart = code.IndexOf("hour") + 6;
                int minuteStart = code.IndexOf("minute") + 8;
                int secondStart = code.IndexOf("second") + 8;

                //截取特定字符串
                string year = code.Substring(yearStart, (code.IndexOf("年") - yearStart));
                // Each field runs up to the first occurrence of its unit character. A negative or
                // out-of-range length makes Substring throw, and the general catch handles that.
                string month = code.Substring(monthStart, (code.IndexOf("月") - monthStart));
                string day = code.Substring(dayStart, (code.IndexOf("日") - dayStart));
                string hour = code.Substring(hourStart, (code.IndexOf("时") - hourStart));
                string minute = code.Substring(minuteStart, (code.IndexOf("分") - minuteStart));
                string second = code.Substring(secondStart, (code.IndexOf("秒") - secondStart));

                // The fields are joined as year-month-day hour:minute:second before parsing.
                // Unparseable text throws and is caught below.
                return DateTime.Parse(year + "-" + month + "-" + day + " " + hour + ":" +
                                      minute + ":" + second);
            }
            //发生（WebException）异常错误
            catch (WebException)
            {
                // A failed request or response returns the fixed fallback date instead of
                // throwing.
                return DateTime.Parse("1999-07-01");
            }
            catch (Exception)
            {
                // Parsing and substring errors end here with the same fallback date, so callers
                // never see an exception.
                return DateTime.Parse("1999-07-01");
            }
            finally //不管是否有异常错误发生
            {
                // This runs on success and on failure, so the response and request are released
                // either way.
                if (wrp != null)
                {
                    wrp.Close();
                }
                if (wrt != null)
                {
                    wrt.Abort();
                }
            }
        }

        /// <summary>
        /// (网络方式)获取授时中心北京时间（等同GetBeijingTime()）
        /// </summary>
        public static DateTime DataStandardTime()
        {
            //常量表达式
            const string DateTime_R_MIN = "1999-07-01";
            // The fallback date is returned unchanged when wininet reports no connection.
            DateTime resultTime = DateTime.Parse(DateTime_R_MIN);

            try
            {
                //公共 Intranet 网络层开启模式
                if (InternetGetConnectedState(0, 0))
                {
                    //定义授时中心IP和端口
                    string[,] timeHost = new string[14, 2];
                    // Column 0 holds a label and column 1 the host actually used for connecting.
                    timeHost[0, 0] = "授时中心 127.0.0.1";
                    timeHost[0, 1] = "127.0.0.1";
                    timeHost[1, 0] = "授时中心 210.72.145.44 国家授时中心 (陕西)";
                    timeHost[1, 1] = "210.72.145.44";
                    timeHost[2, 0] = "授时中心 time.nist.gov 美国";
                    timeHost[2, 1] = "time.nist.gov";
                    timeHost[3, 0] = "授时中心 time-nw.nist.gov 美国";
                    timeHost[3, 1] = "time-nw.nist.gov";
                    timeHost[4, 0] = "授时中心 time-a.nist.gov 美国";
                    timeHost[4, 1] = "time-a.nist.gov";
                    timeHost[5, 0] = "授时中心 time-b.nist.gov 美国";
                    timeHost[5, 1] = "time-b.nist.gov";
                    timeHost[6, 0] = "授时中心 time-a.timefreq.bldrdoc.gov 美国";
                    timeHost[6, 1] = "time-a.timefreq.bldrdoc.gov";
                    timeHost[7, 0] = "授时中心 time-b.timefreq.bldrdoc.gov 美国";
                    timeHost[7, 1] = "time-b.timefreq.bldrdoc.gov";
                    timeHost[8, 0] = "授时中心 time-c.timefreq.bldrdoc.gov 美国";
                    timeHost[8, 1] = "time-c.timefreq.bldrdoc.gov";
                    timeHost[9, 0] = "授时中心 utcnist.colorado.edu 美国";
                    timeHost[9, 1] = "utcnist.colorado.edu";
                    timeHost[10, 0] = "授时中心 time.nist.gov 美国";
                    timeHost[10, 1] = "time.nist.gov";
                    timeHost[11, 0] = "授时中心 time-nw.nist.gov 美国";
                    timeHost[11, 1] = "time-nw.nist.gov";
                    timeHost[12, 0] = "授时中心 nist1.symmetricom.com 美国科罗拉多州WWV";
                    timeHost[12, 1] = "nist1.symmetricom.com";
                    timeHost[13, 0] = "授时中心 nist1.aol-va.symmetricom.com 美国弗尔吉尼亚州";
                    timeHost[13, 1] = "nist1.aol-va.symmetricom.com";

                    //授时中心端口(port)
                    var port = 13;

                    //[3, 2, 4, 8, 9, 6, 11, 5, 10, 0, 1, 7, 12]
                    int[] serial_1 = {3, 2, 4, 8, 9, 6, 11, 5, 10, 0, 1, 7, 12};

                    //::<tcp(Client)>
                    byte[] data = new byte[1024]; //TCP(Client)
                    // If every host fails, recv stays 0 and the reply decodes to an empty string.
                    // Split then returns one element, so the else branch picks the fallback date.
                    var recv = 0;                 //接收
                    TcpClient tcp_Client = null;

                    //按序列依次尝试各授时中心
                    for (int k = 0; k < 13; k++)
                    {
                        //获取索引(序列)
                        string host = timeHost[serial_1[k], 1];
                        // A failure on one host only moves the loop on to the next entry of
                        // serial_1.
                        try
                        {
                            //获取远程主机连接信息(当远程主机连接返回时)，(Connect) Method
                            tcp_Client = new TcpClient();
                            // Port 13 is the Daytime service, which sends a text timestamp and
                            // closes.
                            tcp_Client.Connect(host, port);
                            //获取网络流
                            NetworkStream stream = tcp_Client.GetStream();
                            //接收 TCP 流
                            recv = stream.Read(data, 0, data.Length);
                            // Only the first successful read is kept; the break stops further
                            // attempts.
                            tcp_Client.Close();
                            break;
                        }
                        catch (Exception)
                        {
                            // The null-conditional close covers a failure before the client was
                            // assigned.
                            tcp_Client?.Close();
                            continue;
                        }
                    }

                    //时间定义
                    resultTime = new DateTime();

                    //格式化时间字符串
                    char[] separator = {' '};
                    // Only the recv bytes actually read are decoded, as ASCII.
                    string reply = Encoding.ASCII.GetString(data, 0, recv);
                    string[] fields = reply.Split(separator);

                    // Any exception from parsing fields[1] and fields[2] goes to the outer catch
                    // and gives the fallback date.
                    if (fields.Length >= 2)
                    {
                        // The parsed value is treated as UTC before the shift below.
                        resultTime = DateTime.Parse(fields[1] + " " + fields[2]);

                        //将所提供的时间按北京时间格式化
                        resultTime = resultTime.AddHours(8);
                    }
                    else
                    {
                        resultTime = DateTime.Parse(DateTime_R_MIN);
                    }
                }
            }
            catch (Exception)
            {
                // Errors from the wininet call or from parsing the reply all return the fallback
                // date.
                resultTime = DateTime.Parse(DateTime_R_MIN);
            }

            return resultTime;
        }
        #endregion
    }
}
