/*
 * Maps text keys to prompts and messages. GetString returns the text for a key, or the key itself
 * when it is not listed, so a missing entry shows up as its name instead of failing.
 */
using System.Collections.Generic;

namespace syteria
{
    /// <summary>
    /// 界面和命令行提示文字
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// The command-line prompts start with a newline so that each one begins on a fresh line of
        /// the command window.
        /// </summary>
        static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "NonPageSetup", "None" },
            { "PickPageRangeFirstHint", "\n请选择参考图框左下角点：" },
            { "PickPageRangeSecondHint", "\n请选择参考图框右上角点：" },
            { "selectProtectionText", "\n选择需识别文字：" },
            { "reselectProtectionText", "\n请重新选择图框内的识别文字：" },
            { "textRepeatHint", "\n已有此识别文字，重新选择：" },
            { "selectionTypeNonSupport", "\n只能选择文字" },
            { "selectedTextOutofPagSetupRange", "\n所选文字不在参考图框内" },
            { "PickRelativeTextPostionPointFirstHint", "\n选择此文字区域开始位置：" },
            { "PickRelativeTextPostionPointSecondHint", "\n选择此文字区域结束位置：" },
            { "scaleNotANumberHint", "比例必须为数字" },
            { "printComplete", "打印完成" },
        };

        public static string GetString(string key)
        {
            string text;
            // For example, "printComplete" gives the completion message, while an unlisted key
            // such as "abc" comes back unchanged.
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
