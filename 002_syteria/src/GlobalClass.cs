namespace GlobalClass
{
    /// <summary>
    /// The plug-in's names for ImeDecrypt's shared classes, with what the plug-in calls that they lack.
    /// </summary>
    public class GlobalVeri : ImeDecrypt.GlobalV
    {
        /// <summary>
        /// 帮助文档，随插件安装在 SolriRix.dll 同一目录
        /// </summary>
        public static string filePath
        {
            get
            {
                return folderPath + "\\SolriRixHelp.txt";
            }
        }
    }

    internal class CryptoHelper : ImeDecrypt.DesCrypto
    {
    }

    public class GlobalFunc : ImeDecrypt.GlobalFunc
    {
        /// <summary>
        /// 无需登录使用时通知服务器（以访客身份记录一次0秒的使用）
        /// </summary>
        public static void SendWithoutFeed()
        {
            new syteria.netInterfcae().sendLogTimeGuest(0);
        }
    }
}
