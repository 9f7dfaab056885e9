/*
 * Lets the user enter a token and saves it only after GlobalFunc.clarifyToken has accepted it,
 * reporting the outcome in lresult. showState reads the stored token through GlobalFunc when the
 * form opens and again after each save attempt, so the status label follows whatever writeToken
 * left behind.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImeDecrypt
{
    public class FormInterface : Form
    {
        private Label lstate;
        private Label ltoken;
        private TextBox ttoken;
        private Button btnVerify;
        private Label lresult;
        private GlobalFunc gFunc = new GlobalFunc();

        public FormInterface()
        {
            this.InitializeComponent();
            showState();
        }

        private void showState()
        {
            // Any non-empty result from getToken counts as a saved token; the token itself is not
            // shown here.
            lstate.Text = gFunc.getToken() != "" ? "令牌状态：已保存令牌" : "令牌状态：未保存令牌";
        }

        private void btnVerify_Click(object sender, EventArgs e)
        {
            //只保存服务器验证通过的令牌
            if (!gFunc.clarifyToken(ttoken.Text.Trim()))
            {
                lresult.Text = "令牌验证失败（服务器未确认），未保存";
                return;
            }
            // A write that throws after the check passed gets its own message, so the user still
            // learns that the server accepted the token.
            try
            {
                gFunc.writeToken(ttoken.Text.Trim());
                lresult.Text = "令牌已验证并保存";
            }
            catch (Exception ex)
            {
                lresult.Text = "令牌已验证，但保存失败：" + ex.Message;
            }
            // Reached after both the saved and the failed-write branches; a rejected token returns
            // earlier, since nothing was written.
            showState();
        }

        private void InitializeComponent()
        {
            this.lstate = new Label();
            this.ltoken = new Label();
            this.ttoken = new TextBox();
            this.btnVerify = new Button();
            this.lresult = new Label();
            this.SuspendLayout();
            // 
            // lstate
            // 
            this.lstate.AutoSize = true;
            this.lstate.Location = new Point(30, 25);
            this.lstate.Name = "lstate";
            this.lstate.TabIndex = 0;
            // 
            // ltoken
            // 
            this.ltoken.AutoSize = true;
            this.ltoken.Location = new Point(30, 63);
            this.ltoken.Name = "ltoken";
            this.ltoken.TabIndex = 1;
            this.ltoken.Text = "令牌";
            // 
            // ttoken
            // 
            this.ttoken.Location = new Point(70, 60);
            this.ttoken.Name = "ttoken";
            this.ttoken.Size = new Size(250, 21);
            this.ttoken.TabIndex = 2;
            // 
            // btnVerify
            // 
            this.btnVerify.Location = new Point(330, 56);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new Size(80, 28);
            this.btnVerify.TabIndex = 3;
            this.btnVerify.Text = "验证并保存";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new EventHandler(this.btnVerify_Click);
            // 
            // lresult
            // 
            this.lresult.AutoSize = true;
            this.lresult.Location = new Point(30, 100);
            this.lresult.Name = "lresult";
            this.lresult.TabIndex = 4;
            // 
            // FormInterface
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(440, 140);
            this.Controls.Add(this.lstate);
            this.Controls.Add(this.ltoken);
            this.Controls.Add(this.ttoken);
            this.Controls.Add(this.btnVerify);
            this.Controls.Add(this.lresult);
            this.Name = "FormInterface";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "令牌";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
