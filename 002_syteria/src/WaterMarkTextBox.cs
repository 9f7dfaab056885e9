/*
 * Draws placeholder text in a TextBox while the box is empty and unfocused. The placeholder is
 * painted after the native control handles each WM_PAINT. Changes to the text, the focus or the
 * placeholder invalidate the control, so the placeholder appears or disappears on the next paint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace syteria
{
    /// <summary>
    /// 文本框：内容为空时显示灰色提示文字
    /// </summary>
    public class WaterMarkTextBox : TextBox
    {
        const int WM_PAINT = 0x000F;
        string waterMarkText = "";

        public Color WaterMarkColor { get; set; } = Color.Gray;

        public string WaterMarkText
        {
            get { return waterMarkText; }
            set { waterMarkText = value ?? ""; Invalidate(); }
        }

        protected override void WndProc(ref Message m)
        {
            // The base control paints first, so the placeholder lands on top of the empty native
            // box instead of being painted over by it.
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && Text.Length == 0 && waterMarkText.Length > 0 && !Focused)
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, waterMarkText, Font, ClientRectangle, WaterMarkColor, BackColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                }
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }
}
