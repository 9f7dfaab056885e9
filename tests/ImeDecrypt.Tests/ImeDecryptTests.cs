/*
 * Exercises the ImeDecrypt main window, its token form, header reading, AES file decryption and
 * the DES string helpers, using files written to a per-test temp folder. WriteEncrypted builds
 * input in the layout DecryptFile reads, so the output can be compared byte for byte. WriteBad
 * gives a file whose first line is no header. The window tests read the rows of the form's single
 * ListView and feed it WM_COPYDATA messages through a subclass that exposes WndProc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ImeDecrypt.Tests
{
    public class ImeDecryptTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder,
        /// which Dispose deletes with its contents.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "imedecrypt-" + Guid.NewGuid().ToString("N"));
        const string Key = "test-key-123";

        public ImeDecryptTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        // Header line (JSON) then AES-ECB, no padding, key = first 16 bytes of SHA1(ASCII key), as DecryptFile reads it.
        string WriteEncrypted(string name, byte[] plain)
        {
            byte[] key = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(Key)).Take(16).ToArray();
            byte[] cipher;
            using (var aes = Aes.Create())
            {
                aes.Key = key; aes.Mode = CipherMode.ECB; aes.Padding = PaddingMode.None;
                // With no padding, the plain length must be a multiple of 16: the inputs here are
                // 1024, 2048 and 1040 bytes (65 blocks).
                cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            }
            string path = Path.Combine(dir, name);
            byte[] header = Encoding.UTF8.GetBytes("{\"version\":\"dwg\",\"drawingId\":\"42\",\"enterpriseId\":\"7\"}\n");
            File.WriteAllBytes(path, header.Concat(cipher).ToArray());
            return path;
        }

        string WriteBad(string name)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "not a header\nxxxx");
            return path;
        }

        /// <summary>
        /// Fails unless the form has exactly one ListView. Each row becomes its subitem texts:
        /// file, drawing id and status, as the asserts below read them.
        /// </summary>
        static string[][] Rows(Form f) =>
            f.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();

        /// <summary>
        /// Subclassed only to reach the protected WndProc, so a message is handled at once rather
        /// than through the message queue.
        /// </summary>
        class MainWindow : FormMain
        {
            public MainWindow(string file) : base(file) { }
            public void Deliver(ref Message m) { WndProc(ref m); }
        }

        // The message as WinMessageHelper.Send builds it (dwData 100, lpData the text, cbData length + 1).
        static void SendCopyData(MainWindow f, string text)
        {
            COPYDATASTRUCT cdata;
            cdata.dwData = (IntPtr)100;
            cdata.lpData = text;
            cdata.cbData = Encoding.Default.GetBytes(text).Length + 1;
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(cdata, p, false);
                Message m = Message.Create(f.Handle, WinMessageHelper.WM_COPYDATA, IntPtr.Zero, p);
                f.Deliver(ref m);
            }
            finally
            {
                // DestroyStructure frees the string marshalled for lpData, and only then is the
                // block itself freed.
                Marshal.DestroyStructure(p, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(p);
            }
        }

        [Fact]
        public void FormMain_ListsFile_ReadsHeader_ShowsKeyRequestFailure()
        {
            // The key request does not succeed, so the status must report that failure and no
            // plan.dwg may appear.
            string file = WriteEncrypted("plan.enc", new byte[1024]);
            using (var f = new FormMain(file))
            {
                f.Show();
                var row = Rows(f).Single();
                Assert.Equal(file, row[0]);
                Assert.Equal("42", row[1]);
                Assert.StartsWith("获取密钥失败：", row[2]);
                Assert.False(File.Exists(Path.Combine(dir, "plan.dwg")));
            }
        }

        [Fact]
        public void FormMain_CopyData_AddsFileOnce()
        {
            string good = WriteEncrypted("a.enc", new byte[1024]);
            string bad = WriteBad("b.enc");
            using (var f = new MainWindow(good))
            {
                f.Show();
                // The bad file is sent twice and the good one, already listed from the
                // constructor, once. Only the first bad message adds a row, giving two rows.
                SendCopyData(f, bad);
                SendCopyData(f, bad);
                SendCopyData(f, good);
                var rows = Rows(f);
                Assert.Equal(2, rows.Length);
                // An unreadable header leaves the drawing id empty and sets the
                // cannot-read-drawing-info status.
                Assert.Equal(new[] { bad, "", "无法读取图纸信息" }, rows[1]);
            }
        }

        [Fact]
        public void FormInterface_UnverifiedToken_NotSaved_UserTold()
        {
            using (var f = new FormInterface())
            {
                f.Show();
                // A token the server does not confirm must not be stored, so getToken gives an
                // empty string afterwards.
                var labels = f.Controls.OfType<Label>().Select(l => l.Text).ToList();
                Assert.Contains("令牌状态：未保存令牌", labels);
                f.Controls.OfType<TextBox>().Single().Text = "some-token";
                f.Controls.OfType<Button>().Single().PerformClick();
                Assert.Contains("令牌验证失败（服务器未确认），未保存", f.Controls.OfType<Label>().Select(l => l.Text));
                Assert.Equal("", new GlobalFunc().getToken());
            }
        }

        [Fact]
        public void GetIdkey_ReadsGoodHeader_SkipsBad_DecryptFile_RestoresPlainBytes()
        {
            byte[] plain = Enumerable.Range(0, 2048).Select(i => (byte)(i * 7)).ToArray();
            var good = new drawingAesInfo { originalfile = WriteEncrypted("plan.enc", plain) };
            var bad = new drawingAesInfo { originalfile = WriteBad("bad.enc") };
            var missing = new drawingAesInfo { originalfile = Path.Combine(dir, "none.enc") };
            // A readable header, an unreadable one and a missing file go in one list. Only the
            // first gets its fields; the others stay null and nothing is thrown.
            DecryptFunc.getIdkey(new List<drawingAesInfo> { good, bad, missing });
            Assert.Equal(new[] { "42", "7", "dwg" }, new[] { good.drawingId, good.enterpriseId, good.extension });
            Assert.Null(bad.drawingId);
            Assert.Null(missing.drawingId);

            Assert.True(DecryptFunc.DecryptFile(good.originalfile, Key, good.extension, dir));
            Assert.Equal(plain, File.ReadAllBytes(Path.Combine(dir, "plan.dwg")));
            // A null key makes DecryptFile return false rather than throw.
            Assert.False(DecryptFunc.DecryptFile(good.originalfile, null, good.extension, dir));

            byte[] shortTail = plain.Take(1040).ToArray();   // last read is shorter than the 1024-byte buffer
            Assert.True(DecryptFunc.DecryptFile(WriteEncrypted("tail.enc", shortTail), Key, "dwg", dir));
            Assert.Equal(shortTail, File.ReadAllBytes(Path.Combine(dir, "tail.dwg")));
        }

        [Fact]
        public void DesCrypto_RoundTrip_And_FallBackToInput()
        {
            // An 8-character key round-trips. A key of another length, an empty key or text that
            // is not Base64 makes the helper return its input unchanged.
            string enc = DesCrypto.EncryptDES("令牌-abc", "12345678");
            Assert.NotEqual("令牌-abc", enc);
            Assert.Equal("令牌-abc", DesCrypto.DecryptDES(enc, "12345678"));
            Assert.Equal("abc", DesCrypto.EncryptDES("abc", "short"));
            Assert.Equal(enc, DesCrypto.DecryptDES(enc, ""));
            Assert.Equal("not base64!", DesCrypto.DecryptDES("not base64!", "12345678"));
            var des = new DesCrypto();   // this plain text's cipher bytes hold an unpaired UTF-16 surrogate
            Assert.Equal("drawing-16", des.DESDecrypt(des.DESEncrypt("drawing-16", "abcdefgh", "12345678"), "abcdefgh", "12345678"));
        }
    }
}
