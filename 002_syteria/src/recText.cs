/*
 * A recognized text, its name, and its area as fractions of a reference frame's size.
 */
namespace syteria
{
    /// <summary>
    /// 识别文字：文字内容、对应的名称，以及文字区域在参考图框中的位置（占图框宽高的比例）
    /// </summary>
    public class recText
    {
        public string textContent;
        public string imeName;
        public double minScaleX;
        public double minScaleY;
        public double maxScaleX;
        public double maxScaleY;
    }
}
