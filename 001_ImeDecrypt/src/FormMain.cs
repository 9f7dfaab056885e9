/*
 * Lists files to decrypt in a list view, with each file's drawing ID and current state. Files
 * arrive from the constructor argument and from WM_COPYDATA messages sent to the window. Each path
 * is added once, recorded in lstdaes with its row index, and then passed to decryptFiles.
 * decryptFiles reads the drawing information of every file, asks DecryptFunc.getKey for the keys
 * of all readable files in one call, then decrypts each file into its own folder and writes the
 * outcome into the state column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using StringProtection;

namespace ImeDecrypt
{
    public class FormMain : Form
    {
        private ListView listView1;
        private ColumnHeader colFile;
        private ColumnHeader colDrawing;
        private ColumnHeader colState;
        private List<drawingAesInfo> lstdaes = new List<drawingAesInfo>();

        public FormMain(string file)
        {
            this.InitializeComponent();
            this.Text = MethodNameHelper.MethodName(4670);
            addFile(file);
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // Works on a copy of lstdaes, so this batch holds only the files added before the form
            // loaded.
            decryptFiles(new List<drawingAesInfo>(lstdaes));
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WinMessageHelper.WM_COPYDATA)
            {
                string file = WinMessageHelper.Receive(ref m);
                // When this prefix is defined and present, it is cut off the received text before
                // the rest is used as the path.
                string prefix = MethodNameHelper.MethodName(3186);
                if (!string.IsNullOrEmpty(prefix) && file.StartsWith(prefix))
                {
                    file = file.Substring(prefix.Length);
                }
                // addFile returns null for an empty or already listed path, so a repeated message
                // does not decrypt the same file again.
                drawingAesInfo d = addFile(file);
                if (d != null)
                {
                    decryptFiles(new List<drawingAesInfo> { d });
                }
            }
            base.WndProc(ref m);
        }

        //列表中没有的文件才加入
        private drawingAesInfo addFile(string file)
        {
            // IsContain looks in column 0, the file path, so any path already shown in the list is
            // skipped.
            if (string.IsNullOrEmpty(file) || listView1.IsContain(0, file))
            {
                return null;
            }
            ListViewItem lvi = listView1.Items.Add(file);
            lvi.SubItems.Add("");
            lvi.SubItems.Add("待解密");
            drawingAesInfo d = new drawingAesInfo();
            d.originalfile = file;
            // The row index is kept so that setState and decryptFiles can find the row later; rows
            // are only ever added here, so the index stays valid.
            d.listviewIndex = lvi.Index;
            lstdaes.Add(d);
            return d;
        }

        private void setState(drawingAesInfo d, string state)
        {
            listView1.Items[d.listviewIndex].SubItems[2].Text = state;
        }

        private void decryptFiles(List<drawingAesInfo> files)
        {
            //读取文件头中的图纸信息
            DecryptFunc.getIdkey(files);
            List<drawingAesInfo> readable = new List<drawingAesInfo>();
            foreach (var d in files)
            {
                if (string.IsNullOrEmpty(d.drawingId))
                {
                    setState(d, "无法读取图纸信息");
                    continue;
                }
                // Only files whose drawing ID could be read go on to the key request; the others
                // keep their error state.
                listView1.Items[d.listviewIndex].SubItems[1].Text = d.drawingId;
                readable.Add(d);
            }
            if (readable.Count == 0)
            {
                return;
            }
            //向服务器请求密钥
            string result;
            try
            {
                // One request covers every readable file. The aesId check further down shows that
                // the call is expected to fill in each file's key. If the call throws, its message
                // becomes the result and is shown as the failure reason for every file.
                result = DecryptFunc.getKey(readable);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            foreach (var d in readable)
            {
                // A failed request gives every file the same state: "1" means the token was
                // rejected, "Timeout" means the request timed out, and any other value except
                // "SUCCESS" is shown as the raw reason.
                if (result == "1")
                {
                    setState(d, "服务器拒绝了令牌");
                }
                else if (result == "Timeout")
                {
                    setState(d, "获取密钥超时");
                }
                else if (result != "SUCCESS")
                {
                    setState(d, "获取密钥失败：" + result);
                }
                else if (string.IsNullOrEmpty(d.aesId))
                {
                    setState(d, "服务器未返回密钥");
                }
                else
                {
                    try
                    {
                        // Output goes into the source file's own directory. A false return or an
                        // exception marks only this file as failed, and the loop carries on with
                        // the rest.
                        bool ok = DecryptFunc.DecryptFile(d.originalfile, d.aesId, d.extension, new FileInfo(d.originalfile).DirectoryName);
                        setState(d, ok ? "解密成功" : "解密失败");
                    }
                    catch (Exception ex)
                    {
                        setState(d, "解密失败：" + ex.Message);
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.colFile = new ColumnHeader();
            this.colDrawing = new ColumnHeader();
            this.colState = new ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.colFile, this.colDrawing, this.colState });
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 0;
            this.listView1.View = View.Details;
            this.colFile.Text = "文件";
            this.colFile.Width = 280;
            this.colDrawing.Text = "图纸ID";
            this.colDrawing.Width = 80;
            this.colState.Text = "状态";
            this.colState.Width = 480;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(860, 300);
            this.Controls.Add(this.listView1);
            this.Name = "FormMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
        }
    }
}
