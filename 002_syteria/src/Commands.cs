/*
 * Initialize runs the update check when checkUpdateDate reports it due, and only then records the
 * date through updatealertDate. Both commands pass through Login before opening their form. Login
 * shows the login dialog only while GlobalVeri.getPermission is false, so once permission is
 * granted, later commands in the same session skip the dialog.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using GlobalClass;

namespace syteria
{
    /// <summary>
    /// 插件入口：加载时检查更新；命令 SEPPRINT 打开分图打印，SEPDWG 打开分图向导，均须先通过登录
    /// </summary>
    public class Commands : IExtensionApplication
    {
        public void Initialize()
        {
            ClassUpdate update = new ClassUpdate();
            // The date is recorded only after checkUpdate has run, and both calls are skipped when
            // no check is due.
            if (update.checkUpdateDate())
            {
                update.checkUpdate();
                update.updatealertDate();
            }
        }

        public void Terminate()
        {
        }

        [CommandMethod("SEPPRINT")]
        public void SepPrint()
        {
            if (!Login())
            {
                return;
            }
            FormSepPrint form = new FormSepPrint(DateTime.Now);
            Application.ShowModalDialog(form);
        }

        [CommandMethod("SEPDWG")]
        public void SepDwg()
        {
            if (!Login())
            {
                return;
            }
            FormSepDWG2 form = new FormSepDWG2(DateTime.Now);
            Application.ShowModalDialog(form);
        }

        /// <summary>
        /// 本次会话尚未获得许可时显示登录界面，返回是否获得许可
        /// </summary>
        static bool Login()
        {
            if (!GlobalVeri.getPermission)
            {
                using (FormLogin login = new FormLogin())
                {
                    Application.ShowModalDialog(login);
                }
            }
            // Read again after the dialog closes, so whatever the login form set decides whether
            // the command goes on.
            return GlobalVeri.getPermission;
        }
    }
}
