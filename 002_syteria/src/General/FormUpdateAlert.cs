/*
 * Builds an update prompt from a JSON object. The title uses its filename value, and the detail
 * box lists every top-level property as name and value, one per line. The two buttons return OK or
 * Cancel to the caller, which acts on the choice.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace syteria.General
{
    /// <summary>
    /// 发现新版本时显示更新内容，确定下载，取消不更新
    /// </summary>
    public class FormUpdateAlert : Form
    {
        private Label lblTitle;
        private TextBox detailText;
        private Button btnOK;
        private Button btnCancel;

        public FormUpdateAlert(JToken update)
        {
            this.InitializeComponent();
            this.lblTitle.Text = "发现新版本：" + update["filename"];
            StringBuilder sb = new StringBuilder();
            foreach (JProperty p in update.Children<JProperty>())
            {
                // A nested object or array value is written out as its JSON text.
                sb.AppendLine(p.Name + "：" + p.Value);
            }
            this.detailText.Text = sb.ToString();
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.detailText = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new Point(12, 12);
            this.lblTitle.Name = "lblTitle";
            this.detailText.Location = new Point(12, 36);
            this.detailText.Multiline = true;
            this.detailText.Name = "detailText";
            this.detailText.ReadOnly = true;
            this.detailText.ScrollBars = ScrollBars.Vertical;
            this.detailText.Size = new Size(360, 180);
            this.detailText.TabIndex = 0;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(216, 226);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "下载更新";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 226);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 266);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.detailText);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateAlert";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "软件更新";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
