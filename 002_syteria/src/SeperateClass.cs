/*
 * Finds frames in model space and writes the contents of each frame out as a separate DWG file; it
 * also lets the user draw a new rectangular frame. ExportDrawings reads its settings from
 * info.xml, collects the visible entities that have extents, and asks FindFrames for the outermost
 * frames. For each frame it copies every entity whose extents overlap that frame into a new
 * database, applies the source text styles, and saves the file. Each output file is named from
 * texts or block attributes found in the frame, falling back to the drawing name and the frame
 * number. addFrameManully adds a polyline that FindFrames later picks up as a frame.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using App = Autodesk.AutoCAD.ApplicationServices.Application;

namespace syteria
{
    /// <summary>
    /// 图框的查找、手动添加，以及按图框拆分输出DWG
    /// </summary>
    public class SeperateClass
    {
        /// <summary>
        /// The extents of a frame block reference, attributes included.
        /// </summary>
        public Extents3d getExtents(BlockReference blockReference)
        {
            return blockReference.GeometricExtents;
        }

        /// <summary>
        /// The user picks two corners; a closed rectangle polyline joining them is added to the
        /// current space, where the frame search (rectangle polylines) finds it.
        /// </summary>
        public void addFrameManully()
        {
            Document doc = App.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptPointResult first = ed.GetPoint(new PromptPointOptions("\n选择图框的第一个角点:"));
            if (first.Status != PromptStatus.OK)
            {
                return;
            }
            PromptPointResult second = ed.GetCorner(new PromptCornerOptions("\n选择图框的对角点:", first.Value));
            if (second.Status != PromptStatus.OK)
            {
                return;
            }
            // Corners are sorted, so the order of the clicks does not matter. For example, picks
            // at (10,50) and then (0,0) give the corners (0,0) and (10,50).
            double minX = Math.Min(first.Value.X, second.Value.X), minY = Math.Min(first.Value.Y, second.Value.Y);
            double maxX = Math.Max(first.Value.X, second.Value.X), maxY = Math.Max(first.Value.Y, second.Value.Y);
            // The document is locked because its database is changed here.
            using (doc.LockDocument())
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)trans.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                Polyline frame = new Polyline();
                // Four corners with zero bulge and zero width give straight edges that alternate
                // horizontal and vertical, which the rectangle test in FindFrames accepts. Two
                // picks with the same X or Y give a zero area, and such a polyline is skipped as a
                // frame.
                frame.AddVertexAt(0, new Point2d(minX, minY), 0, 0, 0);
                frame.AddVertexAt(1, new Point2d(maxX, minY), 0, 0, 0);
                frame.AddVertexAt(2, new Point2d(maxX, maxY), 0, 0, 0);
                frame.AddVertexAt(3, new Point2d(minX, maxY), 0, 0, 0);
                frame.Closed = true;
                space.AppendEntity(frame);
                trans.AddNewlyCreatedDBObject(frame, true);
                trans.Commit();
            }
            ed.WriteMessage("\n已添加图框");
        }

        /// <summary>
        /// Writes one DWG per frame of the active drawing into the output folder of
        /// %APPDATA%\KXTemp\info.xml (as FormSepDWG2.LoadXML has just saved it). OutSetting "1"
        /// names each file from the texts inside the mapped areas (fractions of the frame), "0"
        /// from the mapped attributes of the frame's block "blockname"; the parts are joined by
        /// "_", an area without text keeping its place ("A__C"). A name with nothing in it, or one
        /// already written, falls back to / gets the drawing name and the frame number.
        /// </summary>
        public void ExportDrawings()
        {
            // With XmlResolver cleared, loading does not fetch external resources named in the
            // file.
            XmlDocument xml = new XmlDocument { XmlResolver = null };
            // The file and its KXTemp root must already exist; missing attributes below throw.
            xml.Load(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\KXTemp\\info.xml");
            XmlNode setting = xml.SelectSingleNode("KXTemp");
            // para1 is read one character at a time: character 0 turns on A0-A4 name matching, and
            // character 1 turns on the listed frame block names.
            string para1 = setting.Attributes["para1"].Value;
            string outDir = setting.Attributes["txtOutputDir"].Value;
            string mode = setting.Attributes["OutSetting"].Value;
            List<string> frameBlocks = new List<string>();
            if (para1[1] == '1')
            {
                foreach (XmlNode node in setting.SelectNodes("OutFramNamesList/outbklNameslist"))
                {
                    frameBlocks.Add(node.Attributes["srcName"].Value);
                }
            }
            // OutSetting "0" uses the attribute map under fieldpattern, and any other value uses
            // the area map under MapNames. An empty setting, a missing node, or entries without an
            // imeName give no maps, so the names fall back to the default form.
            XmlNode pattern = setting.SelectSingleNode(mode == "0" ? "fieldpattern" : "MapNames");
            List<XmlNode> maps = new List<XmlNode>();
            if (mode != "" && pattern != null)
            {
                foreach (XmlNode node in pattern.ChildNodes)
                {
                    // The ?. covers child nodes that have no attributes, such as comments; only
                    // entries with a non-empty imeName are used.
                    if (node.Attributes?["imeName"] != null && node.Attributes["imeName"].Value != "")
                    {
                        maps.Add(node);
                    }
                }
            }
            Document doc = App.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            string srcName = Path.GetFileNameWithoutExtension(doc.Name);
            // Names are compared without regard to case, as Windows file names are, so "A1" and
            // "a1" count as the same output.
            HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (doc.LockDocument())
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord space = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                List<Entity> entities = new List<Entity>();
                foreach (ObjectId id in space)
                {
                    Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                    // Erased or hidden entities are left out, so they neither form frames nor get
                    // copied.
                    if (ent.IsErased || !ent.Visible)
                    {
                        continue;
                    }
                    try
                    {
                        // Reading GeometricExtents here only tests it. An entity that throws is
                        // not listed, so later code can read the extents of every listed entity
                        // without a guard.
                        _ = ent.GeometricExtents;
                        entities.Add(ent);
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        // Without extents (an empty block) an entity is in no frame.
                    }
                }
                // frameBlocks stays empty unless para1[1] is '1'.
                List<Extents3d> frames = FindFrames(entities, para1[0] == '1', frameBlocks);
                TextStyleTable srcTextTable = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                for (int f = 0; f < frames.Count; f++)
                {
                    Extents3d frame = frames[f];
                    ObjectIdCollection ids = new ObjectIdCollection();
                    foreach (Entity ent in entities)
                    {
                        // An entity goes into every frame its extents touch or overlap, so an
                        // entity that crosses two frames is copied into both.
                        if (Crosses(ent.GeometricExtents, frame.MinPoint, frame.MaxPoint))
                        {
                            ids.Add(ent.ObjectId);
                        }
                    }
                    string name = "";
                    if (maps.Count > 0)
                    {
                        List<string> parts = new List<string>();
                        foreach (XmlNode map in maps)
                        {
                            // In mode "0", each map's srcName is an attribute tag of the block
                            // named in fieldpattern; otherwise each map describes an area of the
                            // frame.
                            parts.Add(mode == "0"
                                ? AttributeValue(trans, entities, frame, pattern.Attributes["blockname"].Value, map.Attributes["srcName"].Value)
                                : TextInArea(entities, frame, map));
                        }
                        name = string.Join("_", parts);
                    }
                    // For example, two empty parts join to "_", which counts as blank, so frame 3
                    // of plan.dwg becomes "plan_3". A name "A_B" already written, when it comes up
                    // again for frame 5, becomes "A_B_5".
                    bool blank = name.Replace("_", "").Trim() == "";
                    if (blank || written.Contains(name))
                    {
                        name = (blank ? srcName : name) + "_" + (f + 1);
                    }
                    written.Add(name);
                    // The new database starts with default tables and is disposed in finally,
                    // whether or not the copy and the save succeed.
                    Database target = new Database(true, false);
                    try
                    {
                        // frame.MinPoint becomes the base point of the new drawing, and records
                        // that already exist in the target are kept rather than replaced.
                        db.Wblock(target, ids, frame.MinPoint, DuplicateRecordCloning.Ignore);
                        // Text styles as FormSepPrint.ProcessDrawing syncs them: existing ones take
                        // the source's font settings, missing ones are copied.
                        using (Transaction tt = target.TransactionManager.StartTransaction())
                        {
                            TextStyleTable textTable = (TextStyleTable)tt.GetObject(target.TextStyleTableId, OpenMode.ForWrite);
                            foreach (ObjectId id in srcTextTable)
                            {
                                // Source records are opened through trans and target records
                                // through tt, because each transaction belongs to its own
                                // database.
                                TextStyleTableRecord record = (TextStyleTableRecord)trans.GetObject(id, OpenMode.ForRead);
                                if (textTable.Has(record.Name))
                                {
                                    TextStyleTableRecord record1 = (TextStyleTableRecord)tt.GetObject(textTable[record.Name], OpenMode.ForWrite);
                                    record1.BigFontFileName = record.BigFontFileName;
                                    record1.FileName = record.FileName;
                                    record1.Font = record.Font;
                                    record1.ObliquingAngle = record.ObliquingAngle;
                                    record1.PriorSize = record.PriorSize;
                                    record1.TextSize = record.TextSize;
                                }
                                else
                                {
                                    TextStyleTableRecord newRecord = new TextStyleTableRecord();
                                    newRecord.CopyFrom(record);
                                    textTable.Add(newRecord);
                                    tt.AddNewlyCreatedDBObject(newRecord, true);
                                }
                            }
                            tt.Commit();
                        }
                        // AC1027 is the DWG version written, whatever the version of the source
                        // drawing.
                        target.SaveAs(Path.Combine(outDir, name + ".dwg"), DwgVersion.AC1027);
                    }
                    finally
                    {
                        target.Dispose();
                    }
                }
                // The source was only read; the commit ends the transaction, which also covers the
                // records opened for the text style copy.
                trans.Commit();
            }
        }

        /// <summary>
        /// Frames: block references named A0-A4 (when byPaperName), those whose names are listed,
        /// and closed rectangle polylines; a frame inside another is dropped
        /// (exTension.compareExtends).
        /// </summary>
        internal List<Extents3d> FindFrames(List<Entity> entities, bool byPaperName, List<string> blockNames)
        {
            List<Extents3d> found = new List<Extents3d>();
            foreach (Entity ent in entities)
            {
                if (ent is BlockReference blockReference)
                {
                    string name = blockReference.Name;
                    // Paper names match by substring, so a block named "TitleA3" counts as a
                    // frame; listed names must match exactly.
                    if (blockNames.Contains(name) || (byPaperName && (name.Contains("A0") || name.Contains("A1") || name.Contains("A2") || name.Contains("A3") || name.Contains("A4"))))
                    {
                        found.Add(getExtents(blockReference));
                    }
                }
                else if (ent is Polyline polyline && polyline.Closed && polyline.NumberOfVertices == 4 && polyline.Area != 0)
                {
                    // For example, (0,0),(0,5),(8,5),(8,0) starts with a vertical edge, so the
                    // first branch tests 5=5, 8=8 and 0=0 and accepts the polyline.
                    Point2d p0 = polyline.GetPoint2dAt(0), p1 = polyline.GetPoint2dAt(1), p2 = polyline.GetPoint2dAt(2), p3 = polyline.GetPoint2dAt(3);
                    // Edges alternate between vertical and horizontal, whichever comes first.
                    if (Math.Abs(p0.X - p1.X) < 0.01 ? Math.Abs(p1.Y - p2.Y) < 0.01 && Math.Abs(p2.X - p3.X) < 0.01 && Math.Abs(p3.Y - p0.Y) < 0.01
                        : Math.Abs(p0.Y - p1.Y) < 0.01 && Math.Abs(p1.X - p2.X) < 0.01 && Math.Abs(p2.Y - p3.Y) < 0.01 && Math.Abs(p3.X - p0.X) < 0.01)
                    {
                        found.Add(polyline.GeometricExtents);
                    }
                }
            }
            List<int> removed = new List<int>();
            for (int i = 0; i < found.Count; i++)
            {
                // By the removal code, result 1 drops the later frame j and -1 drops frame i,
                // while any other value keeps both. Once i is dropped, the condition ends its
                // inner loop, so a dropped frame removes nothing more.
                for (int j = i + 1; j < found.Count && !removed.Contains(i); j++)
                {
                    if (removed.Contains(j))
                    {
                        continue;
                    }
                    int result = exTension.compareExtends(found[i], found[j]);
                    if (result == 1)
                    {
                        removed.Add(j);
                    }
                    else if (result == -1)
                    {
                        removed.Add(i);
                    }
                }
            }
            // Remaining frames keep the order in which model space listed them, and that order
            // gives the frame numbers used in fallback names.
            List<Extents3d> frames = new List<Extents3d>();
            for (int i = 0; i < found.Count; i++)
            {
                if (!removed.Contains(i))
                {
                    frames.Add(found[i]);
                }
            }
            return frames;
        }

        /// <summary>
        /// True when the two boxes overlap in X and Y, touching edges included; Z is ignored. For
        /// example, an entity from (5,5) to (15,15) crosses a frame from (0,0) to (10,10).
        /// </summary>
        private static bool Crosses(Extents3d ext, Point3d min, Point3d max)
        {
            return ext.MinPoint.X <= max.X && ext.MaxPoint.X >= min.X && ext.MinPoint.Y <= max.Y && ext.MaxPoint.Y >= min.Y;
        }

        /// <summary>
        /// The first text whose insertion point lies in the mapped area, "" when none does.
        /// </summary>
        private static string TextInArea(List<Entity> entities, Extents3d frame, XmlNode map)
        {
            // The map gives the area as fractions of the frame's size. For example, a 400 by 300
            // frame at (0,0) with minxscale 0.75, miyscale 0, maxxscale 1 and maxyscale 0.1 covers
            // x from 300 to 400 and y from 0 to 30.
            double width = frame.MaxPoint.X - frame.MinPoint.X, height = frame.MaxPoint.Y - frame.MinPoint.Y;
            // Values are parsed with the current culture, and one that fails to parse leaves 0,
            // which puts that edge on the frame's left or bottom side.
            double.TryParse(map.Attributes["minxscale"].Value, out double minX);
            double.TryParse(map.Attributes["miyscale"].Value, out double minY);
            double.TryParse(map.Attributes["maxxscale"].Value, out double maxX);
            double.TryParse(map.Attributes["maxyscale"].Value, out double maxY);
            Point3d min = new Point3d(frame.MinPoint.X + width * minX, frame.MinPoint.Y + height * minY, 0.0);
            Point3d max = new Point3d(frame.MinPoint.X + width * maxX, frame.MinPoint.Y + height * maxY, 0.0);
            foreach (Entity ent in entities)
            {
                // Only DBText, tested at its Position, and MText, tested at its Location, can
                // match. When two texts fall in the area, the one that comes first in model-space
                // order wins.
                Point3d at = ent is DBText dBText ? dBText.Position : ent is MText mText ? mText.Location : Point3d.Origin;
                if ((ent is DBText || ent is MText) && at.X >= min.X && at.X <= max.X && at.Y >= min.Y && at.Y <= max.Y)
                {
                    return ent is DBText text ? text.TextString : ((MText)ent).Text;
                }
            }
            return "";
        }

        /// <summary>
        /// The value of attribute tag of the first reference of block blockName crossing the
        /// frame, "" when there is none.
        /// </summary>
        private static string AttributeValue(Transaction trans, List<Entity> entities, Extents3d frame, string blockName, string tag)
        {
            // Only the first reference of the block that crosses the frame is searched, so if it
            // lacks the tag the result is "" even when a later reference has it. Block name and
            // tag must match exactly, case included.
            foreach (Entity ent in entities)
            {
                if (ent is BlockReference blockReference && blockReference.Name == blockName && Crosses(ent.GeometricExtents, frame.MinPoint, frame.MaxPoint))
                {
                    foreach (ObjectId attId in blockReference.AttributeCollection)
                    {
                        AttributeReference attribute = (AttributeReference)trans.GetObject(attId, OpenMode.ForRead);
                        if (attribute.Tag == tag)
                        {
                            return attribute.TextString;
                        }
                    }
                    return "";
                }
            }
            return "";
        }
    }
}
