// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Database: an in-memory drawing (block
// table with model/paper space and block definitions, text style table, every object with a handle),
// copying of entities into another database (Wblock, WblockCloneObjects). Reading and writing the
// drawing file are in DrawingFile.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database : RXObject
    {
        readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        long nextHandle = 1;

        /// <summary>buildDefaultDrawing: start with the tables, model and paper space and the Standard text style (else ReadDwgFile fills it).</summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager();
            if (buildDefaultDrawing) BuildDefault();
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        /// <summary>The space commands work in: model space (the stand-in keeps TILEMODE 1).</summary>
        public ObjectId CurrentSpaceId => ModelSpaceRecord?.ObjectId ?? ObjectId.Null;
        /// <summary>The file this database was read from or last saved to ("" for a new one).</summary>
        public string Filename { get; private set; } = "";

        internal BlockTable Blocks => (BlockTable)BlockTableId.obj;
        internal TextStyleTable Styles => (TextStyleTable)TextStyleTableId.obj;
        internal BlockTableRecord ModelSpaceRecord => (BlockTableRecord)Blocks?.Find(BlockTableRecord.ModelSpace);
        internal IEnumerable<DBObject> Objects => objects.Values;

        void BuildDefault(long firstHandle = 1)
        {
            objects.Clear();
            nextHandle = firstHandle;
            var bt = new BlockTable(); AddObject(bt); BlockTableId = bt.ObjectId;
            var st = new TextStyleTable(); AddObject(st); TextStyleTableId = st.ObjectId;
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            st.Add(new TextStyleTableRecord { Name = "Standard" });
        }

        /// <summary>
        /// Adds an object to this database: gives it a handle (keeps the one it has when still free)
        /// and so an ObjectId. Entities come in through BlockTableRecord.AppendEntity and table
        /// records through SymbolTable.Add, which call this; stand-in code calls it directly for
        /// other objects (the plotting part registers its Layout objects this way).
        /// </summary>
        public ObjectId AddObject(DBObject obj)
        {
            if (obj.Database != null) throw new AcException(ErrorStatus.AlreadyInDb);
            if (obj.handle <= 0 || objects.ContainsKey(obj.handle)) obj.handle = nextHandle;
            nextHandle = Math.Max(nextHandle, obj.handle + 1);
            objects[obj.handle] = obj;
            obj.Database = this;
            obj.OnAdded();
            return obj.ObjectId;
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.TryGetValue(handle.Value, out DBObject o) ? o.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier) =>
            TryGetObjectId(objHandle, out ObjectId id) ? id : throw new AcException(ErrorStatus.KeyNotFound, "handle " + objHandle);

        /// <summary>
        /// Copies the entities into outputDatabase's model space, moved so that basePoint becomes the
        /// new drawing's origin, with the block definitions and text styles they use.
        /// </summary>
        public void Wblock(Database outputDatabase, ObjectIdCollection outObjIds, Point3d basePoint, DuplicateRecordCloning duplicateRecordCloning)
        {
            if (outputDatabase.BlockTableId.IsNull) outputDatabase.BuildDefault();
            Matrix3d move = Matrix3d.Displacement(basePoint.GetVectorTo(Point3d.Origin));
            var map = new IdMapping();
            foreach (ObjectId id in outObjIds)
                if (id.obj is Entity e) outputDatabase.ModelSpaceRecord.AppendEntity(outputDatabase.CloneFrom(e, move, duplicateRecordCloning, map));
        }

        /// <summary>Copies the entities into the block owner (of this or another database) with the block definitions and text styles they use; map gets each source id and its copy.</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            var owner = (BlockTableRecord)id.Open(OpenMode.ForWrite);
            foreach (ObjectId source in identifiers)
                if (source.obj is Entity e)
                {
                    Entity copy = owner.Database.CloneFrom(e, Matrix3d.Identity, cloning, mapping);
                    owner.AppendEntity(copy);
                    mapping.Add(new IdPair(source, copy.ObjectId, true));
                }
        }

        /// <summary>A copy of a (possibly foreign) entity, transformed, whose style and block references point into this database.</summary>
        internal Entity CloneFrom(Entity source, Matrix3d transform, DuplicateRecordCloning cloning, IdMapping map)
        {
            var copy = (Entity)source.Clone();
            copy.TransformBy(transform);
            copy.Retarget(source.Database, this, cloning, map);
            return copy;
        }

        /// <summary>The style of that name in this database, copied from the source database when missing (Replace also overwrites an existing one).</summary>
        internal void EnsureStyle(Database source, string name, DuplicateRecordCloning cloning)
        {
            var src = source?.Styles?.Find(name) as TextStyleTableRecord;
            var own = Styles.Find(name) as TextStyleTableRecord;
            if (own == null) { own = new TextStyleTableRecord { Name = name }; if (src != null) own.CopyFrom(src); Styles.Add(own); }
            else if (src != null && src != own && cloning == DuplicateRecordCloning.Replace) own.CopyFrom(src);
        }

        /// <summary>The block definition of that name in this database, copied from the source one when missing.</summary>
        internal ObjectId EnsureBlock(BlockTableRecord source, DuplicateRecordCloning cloning, IdMapping map)
        {
            if (source.Database == this) return source.ObjectId;
            var own = (BlockTableRecord)Blocks.Find(source.Name);
            if (own != null && cloning != DuplicateRecordCloning.Replace) return own.ObjectId;
            if (own == null) { own = new BlockTableRecord { Name = source.Name, Origin = source.Origin }; Blocks.Add(own); }
            else { foreach (Entity old in own.entities) old.Erase(); own.Origin = source.Origin; }
            map?.Add(new IdPair(source.ObjectId, own.ObjectId, true));
            foreach (Entity e in source.entities.Where(x => !x.IsErased).ToList())
                own.AppendEntity(CloneFrom(e, Matrix3d.Identity, cloning, map));
            return own.ObjectId;
        }

        protected override void DeleteUnmanagedObject() { }
    }
}
