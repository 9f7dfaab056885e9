namespace syteria
{
    /// <summary>
    /// Batch-plot settings: fragments of upper-cased device names that mark file-output devices,
    /// and the plot style table set on each plotted layout.
    /// </summary>
    public class X_Config
    {
        public static string PDF_Config = "PDF";
        public static string DWF_Config = "DWF";
        public static string JPEG_Config = "JPG";
        public static string PNG_Config = "PNG";
        public static string StyleSheet = "monochrome.ctb";
    }
}
