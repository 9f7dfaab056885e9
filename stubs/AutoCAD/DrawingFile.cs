// Stand-in for AutoCAD's drawing files (Database.ReadDwgFile, Database.SaveAs). A drawing is kept as
// a small text file (any extension; the plug-ins use .dwg names):
//
// UTF-8 text, one item per line; blank lines and lines starting with '#' are ignored. Tokens are
// separated by spaces; a token holding spaces or quotes is written in double quotes (inside them
// \" is a quote, \\ a backslash, \n a line break; any other backslash stays as it is, so MText
// codes like \P can be written plainly). Numbers use '.'; a point is x,y or x,y,z (no spaces);
// angles are degrees; handles are hexadecimal, unique in the file. Optional values follow as key=value.
//
//   STYLE <name> [file=txt.shx] [bigfont=] [typeface=] [size=0] [prior=2.5] [oblique=0] [xscale=1]
//         [bold=0] [italic=0] [charset=0] [pitch=0]                  a text style (Standard always exists)
//   BLOCK <name> [base=x,y]  ...  ENDBLOCK                            a block definition and its entities
//   PAPERSPACE                                                        the entities after it are in paper space
// Entities (in model space unless inside BLOCK..ENDBLOCK or after PAPERSPACE):
//   LINE <h> x1,y1 x2,y2
//   LWPOLYLINE <h> closed|open x,y x,y ...
//   TEXT <h> x,y <height> "<text>" [style=Standard] [rot=0] [widthfactor=1]
//   MTEXT <h> x,y <height> "<contents>" [style=Standard] [rot=0] [width=0]   x,y = top-left corner
//   ATTDEF <h> <tag> x,y <height> "<prompt>" "<default>" [style=] [rot=] [widthfactor=]
//   INSERT <h> <block> x,y [scale=s | scale=sx,sy,sz] [rot=0]
//   ATTRIB <h> <tag> "<value>" [at=x,y] [height=] [style=] [rot=] [widthfactor=]
//          an attribute of the INSERT line(s) above; left-out values come from the block's ATTDEF
//          of that tag placed by the insert (or the insert point and height 2.5 without one)
//   LEADER <h> x,y x,y ...
//   DIMENSION <h> x1,y1 x2,y2 x3,y3 ["<text>"]   aligned: the measured points, a point of its line
// Any entity line takes hidden=1 for an entity that is not visible.
//
// Example: an A3 frame block with two attributes, inserted once, a text and a line.
//   STYLE Standard file=txt.shx bigfont=gbcbig.shx
//   BLOCK A3-FRAME
//   LWPOLYLINE 10 closed 0,0 420,0 420,297 0,297
//   ATTDEF 11 图号 330,20 3.5 "Drawing number" ""
//   ATTDEF 12 图名 330,10 3.5 "Drawing name" ""
//   ENDBLOCK
//   INSERT 20 A3-FRAME 0,0
//   ATTRIB 21 图号 "A-001"
//   ATTRIB 22 图名 "Ground floor plan"
//   TEXT 23 100,100 5 "Hello" style=Standard rot=0
//   LINE 24 0,0 420,297
//
// SaveAs writes every style, every block definition, then model space and paper space entities.
// Nothing else is kept in the file (no layers, colours, layouts' plot settings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] EntityKinds = { "LINE", "LWPOLYLINE", "TEXT", "MTEXT", "ATTDEF", "INSERT", "ATTRIB", "LEADER", "DIMENSION" };

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => ReadDwgFile(fileName, FileShare.Read, allowCPConversion, password);

        /// <summary>Replaces this database's contents with the drawing file (format at the top of DrawingFile.cs).</summary>
        public void ReadDwgFile(string fileName, FileShare shmode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new AcException(ErrorStatus.FileNotFound, fileName);
            var items = new List<(int line, List<(string key, string text)> tokens)>();
            string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
            for (int n = 0; n < lines.Length; n++)
            {
                string l = lines[n].Trim();
                if (l.Length > 0 && !l.StartsWith("#")) items.Add((n + 1, Tokenize(l)));
            }
            string current = "";
            int at = 0;
            AcException Bad(string why) => new AcException(ErrorStatus.FilerError, fileName + " line " + at + ": " + why + " (" + current + ")");
            try
            {
                long max = 0;
                var seen = new HashSet<long>();
                foreach (var it in items.Where(i => EntityKinds.Contains(i.tokens[0].text.ToUpperInvariant())))
                {
                    at = it.line; current = lines[at - 1];
                    long h = long.Parse(it.tokens[1].text, NumberStyles.HexNumber, Inv);
                    if (h <= 0 || !seen.Add(h)) throw Bad("handle used twice or not above 0");
                    max = Math.Max(max, h);
                }
                BuildDefault(max + 1);
                foreach (var it in items)
                {
                    at = it.line; current = lines[at - 1];
                    var t = it.tokens;
                    string kind = t[0].text.ToUpperInvariant();
                    if (kind == "STYLE") ReadStyle(t);
                    else if (kind == "BLOCK")
                        Blocks.Add(new BlockTableRecord { Name = t[1].text, Origin = Opt(t, "base") is string b ? P(b) : Point3d.Origin });
                }
                BlockTableRecord space = ModelSpaceRecord, model = space;
                BlockReference lastInsert = null;
                foreach (var it in items)
                {
                    at = it.line; current = lines[at - 1];
                    var t = it.tokens;
                    var pos = t.Where(x => x.key == null).Select(x => x.text).ToList();
                    string kind = pos[0].ToUpperInvariant();
                    if (kind != "ATTRIB" && kind != "INSERT") lastInsert = null;
                    switch (kind)
                    {
                        case "STYLE": continue;
                        case "BLOCK": space = (BlockTableRecord)Blocks.Find(pos[1]); continue;
                        case "ENDBLOCK": space = model; continue;
                        case "PAPERSPACE": space = (BlockTableRecord)Blocks.Find(BlockTableRecord.PaperSpace); continue;
                    }
                    Entity e = ReadEntity(kind, pos, t, lastInsert, Bad);
                    e.handle = long.Parse(pos[1], NumberStyles.HexNumber, Inv);
                    e.Visible = Opt(t, "hidden") != "1";
                    if (e is AttributeReference a) { if (lastInsert == null) throw Bad("ATTRIB without INSERT"); lastInsert.AttributeCollection.AppendAttribute(a); }
                    else space.AppendEntity(e);
                    if (e is BlockReference br) lastInsert = br;
                }
            }
            catch (System.Exception ex) when (!(ex is AcException))
            {
                throw Bad(ex.Message);
            }
            Filename = fileName;
        }

        void ReadStyle(List<(string key, string text)> t)
        {
            var r = Styles.Find(t[1].text) as TextStyleTableRecord;
            if (r == null) Styles.Add(r = new TextStyleTableRecord { Name = t[1].text });
            r.FileName = Opt(t, "file") ?? r.FileName;
            r.BigFontFileName = Opt(t, "bigfont") ?? r.BigFontFileName;
            r.TextSize = D(Opt(t, "size") ?? "0");
            r.PriorSize = D(Opt(t, "prior") ?? "2.5");
            r.ObliquingAngle = D(Opt(t, "oblique") ?? "0") * Math.PI / 180;
            r.XScale = D(Opt(t, "xscale") ?? "1");
            r.Font = new FontDescriptor(Opt(t, "typeface") ?? "", Opt(t, "bold") == "1", Opt(t, "italic") == "1",
                int.Parse(Opt(t, "charset") ?? "0", Inv), int.Parse(Opt(t, "pitch") ?? "0", Inv));
        }

        Entity ReadEntity(string kind, List<string> p, List<(string key, string text)> t, BlockReference insert, Func<string, AcException> bad)
        {
            double rot = D(Opt(t, "rot") ?? "0") * Math.PI / 180;
            switch (kind)
            {
                case "LINE": return new Line(P(p[2]), P(p[3]));
                case "LWPOLYLINE":
                    var pl = new Polyline { Closed = p[2].Equals("closed", StringComparison.OrdinalIgnoreCase) };
                    for (int k = 3; k < p.Count; k++) { Point3d v = P(p[k]); pl.AddVertexAt(k - 3, new Point2d(v.X, v.Y), 0, 0, 0); }
                    return pl;
                case "TEXT":
                    return Text(new DBText { Position = P(p[2]), Height = D(p[3]), TextString = p[4], Rotation = rot }, t);
                case "MTEXT":
                    return new MText { Location = P(p[2]), TextHeight = D(p[3]), Contents = p[4], Rotation = rot, Width = D(Opt(t, "width") ?? "0"), styleName = Opt(t, "style") ?? "Standard" };
                case "ATTDEF":
                    return Text(new AttributeDefinition { Tag = p[2], Position = P(p[3]), Height = D(p[4]), Prompt = p[5], TextString = p[6], Rotation = rot }, t);
                case "INSERT":
                    var block = Blocks.Find(p[2]) ?? throw bad("no block " + p[2]);
                    string[] s = (Opt(t, "scale") ?? "1").Split(',');
                    return new BlockReference(P(p[3]), block.ObjectId)
                    {
                        Rotation = rot,
                        ScaleFactors = s.Length == 1 ? new Scale3d(D(s[0])) : new Scale3d(D(s[0]), D(s[1]), s.Length > 2 ? D(s[2]) : 1)
                    };
                case "ATTRIB":
                    var a = new AttributeReference { Tag = p[2], Position = insert?.Position ?? Point3d.Origin };
                    var def = insert == null ? null : ((BlockTableRecord)insert.BlockTableRecord.Open(OpenMode.ForRead)).entities
                        .OfType<AttributeDefinition>().FirstOrDefault(d => string.Equals(d.Tag, p[2], StringComparison.OrdinalIgnoreCase));
                    if (def != null) a.SetAttributeFromBlock(def, insert.BlockTransform);
                    a.TextString = p[3];
                    if (Opt(t, "at") is string pa) a.Position = P(pa);
                    if (Opt(t, "height") is string ph) a.Height = D(ph);
                    if (Opt(t, "rot") != null) a.Rotation = rot;
                    return Text(a, t);
                case "LEADER":
                    var ld = new Leader();
                    for (int k = 2; k < p.Count; k++) ld.AppendVertex(P(p[k]));
                    return ld;
                case "DIMENSION":
                    return new AlignedDimension(P(p[2]), P(p[3]), P(p[4]), p.Count > 5 ? p[5] : "", ObjectId.Null);
            }
            throw bad("unknown item " + kind);
        }

        static DBText Text(DBText text, List<(string key, string text)> t)
        {
            if (Opt(t, "style") is string st) text.styleName = st;
            if (Opt(t, "widthfactor") is string wf) text.WidthFactor = D(wf);
            return text;
        }

        static string Opt(List<(string key, string text)> t, string key) => t.Where(x => x.key == key).Select(x => x.text).FirstOrDefault();
        static double D(string s) => double.Parse(s, NumberStyles.Float, Inv);
        static Point3d P(string s)
        {
            string[] c = s.Split(',');
            if (c.Length < 2 || c.Length > 3) throw new FormatException("point expected: " + s);
            return new Point3d(D(c[0]), D(c[1]), c.Length > 2 ? D(c[2]) : 0);
        }

        /// <summary>Splits a line into tokens; key=value tokens carry their key.</summary>
        static List<(string key, string text)> Tokenize(string line)
        {
            var list = new List<(string, string)>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                var sb = new StringBuilder();
                string key = null;
                bool quoted = false;
                while (i < line.Length && !char.IsWhiteSpace(line[i]))
                {
                    char c = line[i++];
                    if (c == '"')
                    {
                        quoted = true;
                        while (i < line.Length && line[i] != '"')
                        {
                            char q = line[i++];
                            if (q == '\\' && i < line.Length && (line[i] == '"' || line[i] == '\\' || line[i] == 'n')) { char n = line[i++]; sb.Append(n == 'n' ? '\n' : n); }
                            else sb.Append(q);
                        }
                        i++;
                    }
                    else if (c == '=' && !quoted && key == null && sb.Length > 0 && sb.ToString().All(char.IsLetter)) { key = sb.ToString().ToLowerInvariant(); sb.Clear(); }
                    else sb.Append(c);
                }
                list.Add((key, sb.ToString()));
            }
            return list;
        }

        public void SaveAs(string fileName, DwgVersion version) => SaveAs(fileName, false, version, null);

        /// <summary>Writes the drawing file (format at the top of DrawingFile.cs) and makes it this database's file.</summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security)
        {
            var w = new StringBuilder();
            w.Append("# AutoCAD stand-in drawing (").Append(version).Append(")\n");
            foreach (TextStyleTableRecord s in Styles.records.Where(r => !r.IsErased))
            {
                w.Append("STYLE ").Append(Q(s.Name)).Append(" file=").Append(Q(s.FileName)).Append(" bigfont=").Append(Q(s.BigFontFileName))
                 .Append(" typeface=").Append(Q(s.Font.TypeFace)).Append(" size=").Append(N(s.TextSize)).Append(" prior=").Append(N(s.PriorSize))
                 .Append(" oblique=").Append(N(s.ObliquingAngle * 180 / Math.PI)).Append(" xscale=").Append(N(s.XScale))
                 .Append(" bold=").Append(s.Font.Bold ? 1 : 0).Append(" italic=").Append(s.Font.Italic ? 1 : 0)
                 .Append(" charset=").Append(s.Font.CharacterSet).Append(" pitch=").Append(s.Font.PitchAndFamily).Append('\n');
            }
            var blocks = Blocks.records.Cast<BlockTableRecord>().Where(b => !b.IsErased).ToList();
            foreach (BlockTableRecord b in blocks.Where(b => !b.IsLayout))
            {
                w.Append("BLOCK ").Append(Q(b.Name));
                if (b.Origin != Point3d.Origin) w.Append(" base=").Append(Pt(b.Origin));
                w.Append('\n');
                WriteEntities(w, b);
                w.Append("ENDBLOCK\n");
            }
            WriteEntities(w, ModelSpaceRecord);
            var paper = (BlockTableRecord)Blocks.Find(BlockTableRecord.PaperSpace);
            if (paper != null && paper.entities.Any(e => !e.IsErased)) { w.Append("PAPERSPACE\n"); WriteEntities(w, paper); }
            File.WriteAllText(fileName, w.ToString(), new UTF8Encoding(false));
            Filename = fileName;
        }

        static void WriteEntities(StringBuilder w, BlockTableRecord owner)
        {
            foreach (Entity e in owner.entities.Where(x => !x.IsErased))
            {
                string h = e.Handle.ToString();
                switch (e)
                {
                    case Line l: w.Append("LINE ").Append(h).Append(' ').Append(Pt(l.StartPoint)).Append(' ').Append(Pt(l.EndPoint)); break;
                    case Polyline pl:
                        w.Append("LWPOLYLINE ").Append(h).Append(pl.Closed ? " closed" : " open");
                        for (int k = 0; k < pl.NumberOfVertices; k++) w.Append(' ').Append(Pt(pl.GetPoint3dAt(k)));
                        break;
                    case AttributeDefinition ad:
                        w.Append("ATTDEF ").Append(h).Append(' ').Append(Q(ad.Tag)).Append(' ').Append(Pt(ad.Position)).Append(' ').Append(N(ad.Height))
                         .Append(' ').Append(Q(ad.Prompt)).Append(' ').Append(Q(ad.TextString)).Append(TextOptions(ad));
                        break;
                    case AttributeReference _: continue;
                    case DBText t:
                        w.Append("TEXT ").Append(h).Append(' ').Append(Pt(t.Position)).Append(' ').Append(N(t.Height)).Append(' ').Append(Q(t.TextString)).Append(TextOptions(t));
                        break;
                    case MText m:
                        w.Append("MTEXT ").Append(h).Append(' ').Append(Pt(m.Location)).Append(' ').Append(N(m.TextHeight)).Append(' ').Append(Q(m.Contents))
                         .Append(" style=").Append(Q(m.styleName)).Append(" rot=").Append(N(m.Rotation * 180 / Math.PI)).Append(" width=").Append(N(m.Width));
                        break;
                    case BlockReference br:
                        w.Append("INSERT ").Append(h).Append(' ').Append(Q(br.Name)).Append(' ').Append(Pt(br.Position))
                         .Append(" scale=").Append(N(br.ScaleFactors.X)).Append(',').Append(N(br.ScaleFactors.Y)).Append(',').Append(N(br.ScaleFactors.Z))
                         .Append(" rot=").Append(N(br.Rotation * 180 / Math.PI));
                        w.Append(Hidden(br));
                        foreach (AttributeReference a in br.attributes.Where(x => !x.IsErased))
                            w.Append("\nATTRIB ").Append(a.Handle).Append(' ').Append(Q(a.Tag)).Append(' ').Append(Q(a.TextString))
                             .Append(" at=").Append(Pt(a.Position)).Append(" height=").Append(N(a.Height)).Append(TextOptions(a)).Append(Hidden(a));
                        break;
                    case Leader ld:
                        w.Append("LEADER ").Append(h);
                        for (int k = 0; k < ld.NumVertices; k++) w.Append(' ').Append(Pt(ld.VertexAt(k)));
                        break;
                    case AlignedDimension d:
                        w.Append("DIMENSION ").Append(h).Append(' ').Append(Pt(d.XLine1Point)).Append(' ').Append(Pt(d.XLine2Point)).Append(' ').Append(Pt(d.DimLinePoint)).Append(' ').Append(Q(d.DimensionText));
                        break;
                    default: continue;
                }
                w.Append(e is BlockReference ? "" : Hidden(e)).Append('\n');
            }
        }

        static string Hidden(Entity e) => e.Visible ? "" : " hidden=1";
        static string TextOptions(DBText t) => " style=" + Q(t.styleName) + " rot=" + N(t.Rotation * 180 / Math.PI) + " widthfactor=" + N(t.WidthFactor);
        static string N(double d) => d.ToString("R", Inv);
        static string Pt(Point3d p) => N(p.X) + "," + N(p.Y) + (p.Z == 0 ? "" : "," + N(p.Z));
        static string Q(string s)
        {
            s = s ?? "";
            if (s.Length > 0 && s.All(c => !char.IsWhiteSpace(c) && c != '"' && c != '\\' && c != '=' && c != '#')) return s;
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }
    }
}
