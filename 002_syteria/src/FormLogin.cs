/*
 * Shows a login dialog that first restores a saved user name and, if one was saved, a saved
 * password from files under GlobalVeri.folderPath. It then posts the credentials and a processor
 * identifier to a server, and reports the outcome through DialogResult and the GlobalVeri fields.
 * A successful login rewrites the saved user name, then rewrites or deletes the saved password
 * according to the remember checkbox. A separate button skips login, but only when a file in the
 * roaming application-data folder passes the checks in checkFreeUse. getLogin sets the
 * noServerAnswer field, and OK_Click reads it right after to choose its error message.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using GlobalClass;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace syteria
{
    public class FormLogin : Form
    {
        string ucId = "";
        /// <summary>
        /// Caption for the skip-login button when checkFreeUse refuses it. checkFreeUse sets it
        /// only when the stored number is negative; in every other refusal the button is left with
        /// an empty caption.
        /// </summary>
        string noLoginText;
        // set by getLogin when the server could not be reached or its answer could not be read
        bool noServerAnswer;

        private IContainer components;
        private Label luser;
        private TextBox tuser;
        private TextBox tpasswd;
        private Label lpasswd;
        private Button btnOK;
        private Button btnCancel;
        private LinkLabel llabelhelp;
        private CheckBox Rremember_password;
        private Button rnotruser;

        /// <summary>
        /// InitializeComponent must run first, because the text boxes and the checkbox filled below
        /// are created there.
        /// </summary>
        public FormLogin()
        {
            this.InitializeComponent();
            ucId = "";
            this.noLoginText = "";

            #region 读取账号密码
            string fileName;
            fileName = GlobalVeri.folderPath + "\\ucId.state";
            if (System.IO.File.Exists(fileName))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName, System.Text.Encoding.Default);
                String line;

                string read = "";

                // Only the last line survives this loop. OK_Click writes the encrypted name
                // without a newline, so the whole file is that one line.
                while ((line = sr.ReadLine()) != null)
                {
                    read = line;
                }
                sr.Dispose();
                CryptoHelper uu8 = new GlobalClass.CryptoHelper();
                read = uu8.Decrypt(read);

                this.tuser.Text = read;
            }
            fileName = GlobalVeri.folderPath + "\\ucIdn.state";
            if (System.IO.File.Exists(fileName))
            {
                System.IO.StreamReader r = new System.IO.StreamReader(fileName, System.Text.Encoding.Default);
                string data = null;
                string u9read = "";


                data = r.ReadLine();
                u9read = data;

                r.Dispose();
                // The saved password is decrypted with DES keyed by GlobalVeri.Macc, the same key
                // OK_Click uses to encrypt it. Only the first line is read, matching the single
                // WriteLine that writes it.
                string key = GlobalVeri.Macc;
                GlobalClass.CryptoHelper qStrEncrypt = new GlobalClass.CryptoHelper();

                qStrEncrypt.setKey = key;
                u9read = GlobalClass.CryptoHelper.DecryptDES(u9read, key);

                this.tpasswd.Text = u9read;

                // The box is ticked whenever a saved password exists, so FormLogin_FormClosing
                // keeps the file unless the user unticks it.
                this.Rremember_password.Checked = true;
            }
            #endregion

            // checkFreeUse may set noLoginText as a side effect, so it must run before the else
            // branch copies that text onto the button.
            if (checkFreeUse())
            {
                this.rnotruser.Enabled = true;
            }
            else
            {
                this.rnotruser.Enabled = false;
                this.rnotruser.Text = noLoginText;
            }
        }

        #region 客户端验证，登陆界面
        private void OK_Click(object sender, EventArgs e)
        {
            bool getperssion = false;

            // getLogin assigns GlobalVeri.ucId through the ref parameter only on a code 200
            // answer; on any failure the previous value stays.
            if (!getLogin(this.tuser.Text, this.tpasswd.Text, ref GlobalVeri.ucId))
            {
                getperssion = false;
            }
            else
            {
                getperssion = true;
            }

            if (getperssion == true)
            {
                //写入的用户名密码写入到文件
                string file = "";
                file = GlobalVeri.folderPath + "\\ucId.state";
                string tmp = this.tuser.Text;
                CryptoHelper u9Str = new CryptoHelper();

                // FileMode.Create truncates an existing file. The name is stored as
                // Encoding.Default bytes, which is the encoding the constructor uses to read it
                // back.
                System.IO.FileStream fs1 = new System.IO.FileStream(file, System.IO.FileMode.Create);
                tmp = u9Str.Encrypt(tmp);
                byte[] data = System.Text.Encoding.Default.GetBytes(tmp);
                fs1.Write(data, 0, data.Length);
                fs1.Flush();
                fs1.Close();

                if (Rremember_password.Checked == true)
                {
                    file = GlobalVeri.folderPath + "\\ucIdn.state";
                    if (System.IO.File.Exists(file))
                    {
                        System.IO.File.Delete(file);
                    }
                    tmp = tpasswd.Text;
                    // The password file is written with DES under GlobalVeri.Macc. The user-name
                    // file above uses CryptoHelper's instance Encrypt, so the two files are not
                    // interchangeable.
                    tmp = CryptoHelper.EncryptDES(tmp, GlobalVeri.Macc);

                    System.IO.FileStream fs2 = new System.IO.FileStream(file, System.IO.FileMode.Create);

                    System.IO.StreamWriter sw = new System.IO.StreamWriter(fs2);

                    sw.WriteLine(tmp);
                    sw.Flush();
                    sw.Close();

                    fs2.Close();

                }
                else
                {
                    file = GlobalVeri.folderPath + "\\ucIdn.state";
                    if (System.IO.File.Exists(file))
                    {
                        System.IO.File.Delete(file);
                    }
                }
                // getPermission is set before Close so the caller sees it once the dialog returns
                // OK.
                GlobalVeri.getPermission = true;
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            else
            {
                // After a 401 answer, getLogin has already shown the server's msg, and this
                // wrong-credentials box follows it. An unreachable server or an unreadable reply
                // instead gets the retry message.
                MessageBox.Show(noServerAnswer ? "无法连接服务器或服务器应答有误，请稍后重试！" : "用户名或密码不正确！");
                return;
            }
        }

        /// <summary>
        /// 向服务器发送用户名、密码和机器码，并返回登录结果
        /// </summary>
        private bool getLogin(string user, string password, ref string content)
        {
            // The flag is reset on every call so that a failure from an earlier attempt does not
            // colour the message for this one.
            noServerAnswer = false;
            try
            {
                // The user name and password travel in the POST body, not in the URL.
                string urlHeader = "http://" + GlobalVeri.drawUrlroot + "/etisalat";
                string postData = "user_no=" + Uri.EscapeDataString(tuser.Text);
                // MachineID_c can be an empty string, in which case machineCode is sent with no
                // value. The output of signAndtime is appended directly, with no separator added
                // here.
                postData = postData + "&user_password=" + Uri.EscapeDataString(tpasswd.Text) + "&machineCode=" + MachineID_c + "&soft_name=imeI6" + "&soft_version=" + GlobalVeri.getLocalVersion + GlobalVeri.signAndtime();

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(urlHeader);
                // The timeout is 1000 ms. A server slower than one second throws, lands in the
                // catch, and is reported as no answer.
                httpWebRequest.Timeout = 1000;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                byte[] postBytes = Encoding.UTF8.GetBytes(postData);
                httpWebRequest.ContentLength = postBytes.Length;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }


                // GetResponse throws a WebException for error HTTP statuses, so only successful
                // HTTP replies reach the JSON parsing below.
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                Stream responseStream = httpWebResponse.GetResponseStream();
                string tempstr = string.Empty;
                Encoding encoding = Encoding.GetEncoding("utf-8");
                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    StreamReader sr = new StreamReader(stream, encoding);
                    tempstr = sr.ReadToEnd();
                    // Text that is not JSON, or a reply without a code field, throws here or on
                    // the ToString below and is treated as no server answer.
                    JObject json = JObject.Parse(tempstr);

                    // Codes are compared as strings, so a numeric 401 and a string "401" both
                    // match. Any other code falls through to return false without setting
                    // noServerAnswer.
                    if (((object)json["code"]).ToString() == "401")
                    {
                        MessageBox.Show(((object)json["msg"]).ToString());
                    }
                    else if (((object)json["code"]).ToString() == "200")
                    {
                        content = ((object)json["content"]).ToString();
                        return true;
                    }
                }
            }
            catch
            {
                noServerAnswer = true;
            }
            return false;
        }
        #endregion

        #region 客户端验证，界面退出
        //界面退出
        private void CANCEL_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region 客户端验证，界面加载
        //界面加载
        private void FormLogin_Load(object sender, EventArgs e)
        {
        }
        #endregion    

        #region 客户端验证，登录失败时检测登录次数


        /// <summary>
        /// 验证次数增加1，验证次数最大500,若超过则拒绝登陆
        /// </summary>
        /// <returns></returns>
        private bool addLoginCount()
        {
            // Both registry helpers open the same key under HKEY_LOCAL_MACHINE for writing. A
            // missing key makes this counter refuse.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\LANNORIO CATALOGUE", true);

            if (key == null)
            {
                return false;
            }
            int count = 0;
            // GetValue returns null when the value is absent, and the ToString call then throws
            // out of this method.
            string value = key.GetValue("kkhdhukjk").ToString();

            if (Int32.TryParse(value, out count))
            {
                count++;
                // Example: a stored 499 becomes 500, is saved, and the method returns true. A
                // stored 500 becomes 501 and is refused without being saved, so the counter stays
                // at 500.
                if (count > 500)
                {
                    return false;
                }
                key.SetValue("kkhdhukjk", count.ToString(), RegistryValueKind.DWord);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 时间事件判断，因为系统的日期和时间可以修改
        /// 使用外部注册表的时间进行判断
        /// </summary>
        /// <returns></returns>
        private bool checkLastLoginDate()
        {
            try
            {
                DateTime today = DateTime.Now.Date;
                // The stored text is parsed with the current culture. A parse failure, or an
                // exception from the registry read, returns false through the catch.
                DateTime lastloginday = DateTime.Parse(getLastLoginDate());

                // The check passes up to and including the day exactly six calendar months after
                // the stored day.
                lastloginday = lastloginday.AddMonths(6);

                if (today <= lastloginday)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 读取注册表中记录的时间
        /// </summary>
        /// <returns></returns>
        private string getLastLoginDate()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\LANNORIO CATALOGUE", true);
            if (key == null)
            {
                DateTime now = DateTime.Now;
                // Without the key, a date one year back is returned. That is past the six-month
                // window, so checkLastLoginDate returns false.
                return now.AddYears(-1).ToString();
            }
            string lastDate = key.GetValue("ZEOHA1uQYX").ToString();
            return lastDate;
        }

        #endregion

        #region 客户端验证，界面关闭

        /// <summary>
        /// 界面关闭，未勾选记住密码时删除保存的密码
        /// </summary>
        private void FormLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This also runs after OK_Click and rnotruser_Click call Close, so unticking the box
            // always removes a saved password, even one restored by the constructor.
            if (Rremember_password.Checked == false)
            {
                string file = GlobalVeri.folderPath + "\\ucIdn.state";
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
        }
        #endregion

        #region 联系客服

        /// <summary>
        /// 联系客服
        /// </summary>
        private void llabelhelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a fixed support-chat address with the system's default handler for http links.
            Process.Start("http://p.qiao.baidu.com/cps/chat?siteId=12535006&userId=24516894");
        }
        #endregion      

        #region 无需登录

        /// <summary>
        /// Close without a DialogResult makes a modal ShowDialog return Cancel. The caller
        /// therefore sees Cancel while getPermission is true and ucId is empty.
        /// </summary>
        private void rnotruser_Click(object sender, EventArgs e)
        {
            GlobalVeri.ucId = "";
            GlobalClass.GlobalFunc.SendWithoutFeed();
            GlobalVeri.getPermission = true;
            this.Close();
        }
        #endregion

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as uppercase hex. The 16 hash bytes give 32
        /// characters, and a byte of 0x0A becomes "0A".
        /// </summary>
        string getMD5(string a)
        {
            //传来的参数a为要转换的字符串
            string value = a;
            string value1 = "";
            //使用md5加密
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            //将字符串转换为字节数组
            byte[] bet = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));
            foreach (byte b in bet)
            {
                //X2指按X形式转换
                value1 += b.ToString("X2");
            }
            return value1;
        }

        /// <summary>
        /// The file must have three lines. The first must equal getMD5(GlobalVeri.Macc), and the
        /// second must exist and is decrypted with one fixed DES key. The third is decrypted with
        /// another fixed key and read as a number. A missing file or a missing line refuses the
        /// skip-login button.
        /// </summary>
        private bool checkFreeUse()
        {
            bool giveupuserc = true;
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            fileName += "\\msInterop.state";

            if (System.IO.File.Exists(fileName))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName, System.Text.Encoding.Default);

                string u2read = null;
                string decFile = "";

                u2read = sr.ReadLine();
                decFile = u2read;
                if (decFile != null)
                {
                    string key = GlobalVeri.Macc;
                    CryptoHelper qStrEncrypt = new CryptoHelper();
                    key = getMD5(key);

                    if (key != decFile)
                    {
                        giveupuserc = false;
                    }
                    else
                    {
                        decFile = sr.ReadLine();
                        if (decFile != null)
                        {
                            // This decrypted value is overwritten at once by the next ReadLine;
                            // the second line only has to be present.
                            decFile = GlobalClass.CryptoHelper.DecryptDES(decFile, "^&*IKL>/");
                            decFile = sr.ReadLine();

                            if (decFile != null)
                            {
                                decFile = GlobalClass.CryptoHelper.DecryptDES(decFile, "!<$GFR~#");
                                int dayUsed = -1;

                                // TryParse resets dayUsed to 0 when the text is not a number, so
                                // only a parsed negative value refuses. For example, "-1" refuses,
                                // and "abc" gives 0 and allows.
                                Int32.TryParse(decFile, out dayUsed);
                                if (dayUsed < 0)
                                {
                                    giveupuserc = false;
                                    noLoginText = "Free experience has expired!";
                                }
                            }
                            else
                            {
                                giveupuserc = false;
                            }
                        }
                        else
                        {
                            giveupuserc = false;
                        }
                    }
                }
                else
                {
                    giveupuserc = false;
                }

                sr.Dispose();
            }
            else
            {
                giveupuserc = false;
            }
            return giveupuserc;
        }

        /// <summary>
        /// Reads the same three-line file as checkFreeUse, but parses the third line as a date and
        /// adds eight days. When the file is missing, the hash does not match or a line is absent,
        /// the fixed starting value is returned unchanged.
        /// </summary>
        private string getFreeUseExpiry()
        {
            DateTime dtnow = new DateTime(2000, 1, 1);
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            fileName += "\\msInterop.state";

            if (System.IO.File.Exists(fileName))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName, System.Text.Encoding.Default);

                string u2read = null;
                string decFile = "";

                u2read = sr.ReadLine();
                decFile = u2read;
                if (decFile != null)
                {
                    string key = GlobalVeri.Macc;
                    new CryptoHelper();
                    key = getMD5(key);

                    if (key == decFile)
                    {

                        decFile = sr.ReadLine();
                        if (decFile != null)
                        {
                            decFile = GlobalClass.CryptoHelper.DecryptDES(decFile, "^&*IKL>/");

                            decFile = sr.ReadLine();
                            if (decFile != null)
                            {
                                decFile = GlobalClass.CryptoHelper.DecryptDES(decFile, "!<$GFR~#");
                                DateTime ngetTime = DateTime.Now.Date;
                                // A failed TryParse leaves DateTime.MinValue, so the result is
                                // then eight days after that minimum, not the starting value.
                                DateTime.TryParse(decFile, out dtnow);
                                dtnow = dtnow.AddDays(8);
                            }
                        }
                    }
                }
                sr.Dispose();
            }
            return dtnow.ToString();
        }

        /// <summary>
        /// Enumerates the processors through WMI and returns the ProcessorId of the first one whose
        /// NumberOfCores is exactly "1". A machine whose processors all report, say, 4 cores yields
        /// an empty string, and so does any WMI exception.
        /// </summary>
        private string MachineID_c
        {
            get
            {
                string processorId = "";
                try
                {
                    ManagementClass mc9 = new ManagementClass("Win32_Processor");
                    ManagementObjectCollection moc9 = mc9.GetInstances();
                    foreach (ManagementObject moc8 in moc9)
                    {
                        if (moc8["NumberOfCores"].ToString() == "1")
                        {
                            processorId = moc8["ProcessorId"].ToString();
                            break;
                        }
                    }
                }
                catch
                {

                }
                return processorId;
            }
        }

        /// <summary>
        /// 获取主板序列号
        /// </summary>
        /// <returns></returns>
        private string getBoardSerial()
        {
            // Queries the local root\cimv2 namespace. With several boards, the last serial wins;
            // with none, null is returned. Any exception, including a null SerialNumber, returns
            // "Undefined".
            try
            {
                ConnectionOptions conn7 = new ConnectionOptions();
                ManagementScope scope3 = new ManagementScope("\\\\" + ".\\root\\cimv2", conn7);
                ObjectQuery os9 = new ObjectQuery("select * from Win32_BaseBoard");
                ManagementObjectSearcher managementObjectSearcher34 = new ManagementObjectSearcher(scope3, os9);
                ManagementObjectCollection objcoll2 = null;
                string macc1 = null;
                objcoll2 = managementObjectSearcher34.Get();
                //获得对象
                foreach (ManagementObject mo50 in objcoll2)
                {
                    macc1 = mo50["SerialNumber"].ToString();
                }
                return macc1;
            }
            catch
            {
                return "Undefined";
            }
        }

        private string getSystemInfo()
        {
            string computer, operatingSystem, ver;
            computer = getBoardSerial();

            operatingSystem = System.Environment.OSVersion.ToString();
            // Version 6.1 maps to "Windows7" and 10.0 to "Windows10"; any other version keeps the
            // full OSVersion text. The result is that name, a space and the board serial, so a
            // null serial leaves a trailing space.
            if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 1)
            {
                operatingSystem = "Windows7";
            }
            else if (System.Environment.OSVersion.Version.Major == 10 && System.Environment.OSVersion.Version.Minor == 0)
            {
                operatingSystem = "Windows10";
            }
            ver = String.Format("{0} {1}", operatingSystem, computer);


            return ver;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the OK, cancel, support-link and skip-login clicks plus
        /// the FormClosing and Load handlers. Setting MinimumSize and MaximumSize to the same 303
        /// by 240 stops the dialog from being resized.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLogin));
            this.luser = new Label();
            this.tuser = new TextBox();
            this.tpasswd = new TextBox();
            this.lpasswd = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.llabelhelp = new LinkLabel();
            this.Rremember_password = new CheckBox();
            this.rnotruser = new Button();
            this.SuspendLayout();
            // 
            // luser
            // 
            this.luser.AutoSize = true;
            this.luser.Location = new Point(37, 41);
            this.luser.Name = "luser";
            this.luser.Size = new Size(41, 12);
            this.luser.TabIndex = 0;
            this.luser.Text = "用户名";
            // 
            // tuser
            // 
            this.tuser.Location = new Point(84, 38);
            this.tuser.Name = "tuser";
            this.tuser.Size = new Size(145, 21);
            this.tuser.TabIndex = 1;
            // 
            // tpasswd
            // 
            this.tpasswd.Location = new Point(84, 81);
            this.tpasswd.Name = "tpasswd";
            this.tpasswd.PasswordChar = '*';
            this.tpasswd.Size = new Size(145, 21);
            this.tpasswd.TabIndex = 3;
            // 
            // lpasswd
            // 
            this.lpasswd.AutoSize = true;
            this.lpasswd.Location = new Point(37, 84);
            this.lpasswd.Name = "lpasswd";
            this.lpasswd.Size = new Size(29, 12);
            this.lpasswd.TabIndex = 2;
            this.lpasswd.Text = "密码";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(64, 160);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(65, 30);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "登录";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.OK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(216, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(65, 30);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.CANCEL_Click);
            // 
            // llabelhelp
            // 
            this.llabelhelp.AutoSize = true;
            this.llabelhelp.Location = new Point(235, 41);
            this.llabelhelp.Name = "llabelhelp";
            this.llabelhelp.Size = new Size(29, 12);
            this.llabelhelp.TabIndex = 6;
            this.llabelhelp.TabStop = true;
            this.llabelhelp.Text = "客服";
            this.llabelhelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llabelhelp_LinkClicked);
            // 
            // Rremember_password
            // 
            this.Rremember_password.AutoSize = true;
            this.Rremember_password.Location = new Point(39, 108);
            this.Rremember_password.Name = "Rremember_password";
            this.Rremember_password.Size = new Size(72, 16);
            this.Rremember_password.TabIndex = 7;
            this.Rremember_password.Text = "记住密码";
            this.Rremember_password.UseVisualStyleBackColor = true;
            // 
            // rnotruser
            // 
            this.rnotruser.Location = new Point(140, 160);
            this.rnotruser.Name = "rnotruser";
            this.rnotruser.Size = new Size(65, 30);
            this.rnotruser.TabIndex = 8;
            this.rnotruser.Text = "无需登录";
            this.rnotruser.UseVisualStyleBackColor = true;
            this.rnotruser.Click += new EventHandler(this.rnotruser_Click);
            // 
            // FormLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(287, 202);
            this.Controls.Add(this.rnotruser);
            this.Controls.Add(this.Rremember_password);
            this.Controls.Add(this.llabelhelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tpasswd);
            this.Controls.Add(this.lpasswd);
            this.Controls.Add(this.tuser);
            this.Controls.Add(this.luser);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximumSize = new Size(303, 240);
            this.MinimumSize = new Size(303, 240);
            this.Name = "FormLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "客户端验证";
            this.FormClosing += new FormClosingEventHandler(this.FormLogin_FormClosing);
            this.Load += new EventHandler(this.FormLogin_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
