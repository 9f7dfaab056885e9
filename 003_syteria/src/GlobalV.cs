namespace syteria
{
    /// <summary>
    /// The plug-in's view of ImeDecrypt.GlobalV, with the scheme its server calls begin with.
    /// </summary>
    public class GlobalV : ImeDecrypt.GlobalV
    {
        public static string httpHead = "http://";
    }
}
