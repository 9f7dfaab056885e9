/*
 * Turns on DoubleBuffered in the constructor, so every instance paints through an off-screen
 * buffer.
 */
using System.Windows.Forms;

namespace syteria
{
    /// <summary>
    /// 双缓冲的列表视图，刷新列表时不闪烁
    /// </summary>
    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            DoubleBuffered = true;
        }
    }
}
