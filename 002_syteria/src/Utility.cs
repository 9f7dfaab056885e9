/*
 * Writes drawing-frame records to a CSV file for Excel: one header row, then one row per record in
 * list order, with a field quoted only when it holds a comma, quote or line break.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace syteria
{
    public static class Utility
    {
        /// <summary>
        /// 将图纸信息导出为CSV表格（UTF-8带BOM，Excel可直接打开），每个图框一行
        /// </summary>
        public static void exportExcel2(string fileName, List<drawingInfo> list)
        {
            // The true argument makes UTF8Encoding write a byte-order mark, which Excel needs to
            // read the file as UTF-8. The false append flag overwrites any existing file.
            using (StreamWriter sw = new StreamWriter(fileName, false, new UTF8Encoding(true)))
            {
                sw.WriteLine("序号,图幅,否订,模具名称,材料规格,版次,比例,设计,日期,客户1,客户2,客户3,客户4,客户5");
                foreach (drawingInfo d in list)
                {
                    string[] cells = { d.dID.ToString(), d.dSize, d.drawingNumber, d.drawingName, d.dMaterial, d.version, d.dscale,
                        d.drawer, d.drawdate, d.customer1, d.customer2, d.customer3, d.customer4, d.customer5 };
                    for (int i = 0; i < cells.Length; i++)
                    {
                        string c = cells[i] ?? "";
                        if (c.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                        {
                            // Inner quotes are doubled inside the surrounding quotes, so a"b
                            // becomes "a""b".
                            c = "\"" + c.Replace("\"", "\"\"") + "\"";
                        }
                        cells[i] = c;
                    }
                    sw.WriteLine(string.Join(",", cells));
                }
            }
        }
    }
}
