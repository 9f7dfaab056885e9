/*
 * Holds one drawing frame's title-block values as public fields, one per CSV column in export
 * order. String fields start empty rather than null.
 */
namespace syteria
{
    /// <summary>
    /// 一张图框的图纸信息，导出表格时一行
    /// </summary>
    public class drawingInfo
    {
        public int dID;
        public string dSize = "";
        public string drawingNumber = "";
        public string drawingName = "";
        public string dMaterial = "";
        public string version = "";
        public string dscale = "";
        public string drawer = "";
        public string drawdate = "";
        public string customer1 = "";
        public string customer2 = "";
        public string customer3 = "";
        public string customer4 = "";
        public string customer5 = "";
    }
}
