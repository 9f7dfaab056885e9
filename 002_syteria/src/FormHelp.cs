/*
 * Shows the help file at GlobalVeri.filePath, read as UTF-8, in a read-only box. If the file is
 * missing, the box shows the expected path instead, so the dialog still opens.
 */
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GlobalClass;

namespace syteria
{
    /// <summary>
    /// 显示插件自带的帮助文档
    /// </summary>
    public class FormHelp : Form
    {
        private TextBox helpText;
        private Button btnClose;

        public FormHelp()
        {
            this.InitializeComponent();
            if (File.Exists(GlobalVeri.filePath))
            {
                this.helpText.Text = File.ReadAllText(GlobalVeri.filePath, Encoding.UTF8);
            }
            else
            {
                this.helpText.Text = "未找到帮助文档：" + GlobalVeri.filePath;
            }
        }

        private void InitializeComponent()
        {
            this.helpText = new TextBox();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.helpText.Location = new Point(12, 12);
            this.helpText.Multiline = true;
            this.helpText.Name = "helpText";
            this.helpText.ReadOnly = true;
            this.helpText.ScrollBars = ScrollBars.Vertical;
            this.helpText.Size = new Size(520, 360);
            this.helpText.TabIndex = 0;
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(457, 382);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 28);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 422);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.helpText);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHelp";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "帮助";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
