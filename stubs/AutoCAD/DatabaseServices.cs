// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices namespace (objects, ids, transactions,
// symbol tables, the in-memory Database). Entities are in Entities.cs, the drawing file in DrawingFile.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, XrefMangleName = 3, MangleName = 4, Merge = 5 }
    public enum DwgVersion { AC1015, AC1018, AC1021, AC1024, AC1027, AC1032, Current = AC1032, Newest = AC1032 }
    public enum FileOpenMode { OpenForReadAndReadShare = 0, OpenForReadAndWriteNoShare = 1, OpenForReadAndAllShare = 2, OpenTryForReadShare = 3 }
    public enum DxfCode { Operator = -4, Start = 0, Text = 1, BlockName = 2, AttributeTag = 2, TextStyleName = 7, LayerName = 8, Handle = 5, ExtendedDataAsciiString = 1000 }

    /// <summary>An object's handle: a number unique in its database, written in hexadecimal.</summary>
    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X", CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
    }

    /// <summary>Refers to an object of a database (the stand-in keeps the object itself).</summary>
    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly DBObject obj;
        internal ObjectId(DBObject o) { obj = o; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => obj == null;
        public bool IsValid => obj != null;
        public bool IsErased => obj != null && obj.IsErased;
        public Handle Handle => obj == null ? new Handle(0) : obj.Handle;
        public Database Database => obj?.Database;
        public RXClass ObjectClass => obj == null ? null : RXObject.GetClass(obj.GetType());
        /// <summary>
        /// Opens the object through the top transaction of its database, as AutoCAD does: with no
        /// transaction open on that database it throws eNoActiveTransactions. (The stand-in keeps every
        /// object in memory, so any transaction sees it.)
        /// </summary>
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (obj?.Database != null && obj.Database.TransactionManager.TopTransaction == null) throw new AcException(ErrorStatus.NoActiveTransactions);
            return Open(mode, openErased);
        }
        /// <summary>Opens the object with no transaction: Transaction.GetObject and the stand-in's own code.</summary>
        internal DBObject Open(OpenMode mode, bool openErased = false)
        {
            if (obj == null) throw new AcException(ErrorStatus.NullObjectId);
            if (obj.IsErased && !openErased) throw new AcException(ErrorStatus.WasErased);
            return obj;
        }
        public static bool operator ==(ObjectId a, ObjectId b) => a.obj == b.obj;
        public static bool operator !=(ObjectId a, ObjectId b) => a.obj != b.obj;
        public override bool Equals(object o) => o is ObjectId id && id.obj == obj;
        public override int GetHashCode() => obj == null ? 0 : obj.GetHashCode();
        public int CompareTo(ObjectId other) => Handle.Value.CompareTo(other.Handle.Value);
        public override string ToString() => "(" + Handle + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) { ids.AddRange(values); }
        public int Count => ids.Count;
        public ObjectId this[int index] { get => ids[index]; set => ids[index] = value; }
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public void Remove(ObjectId id) => ids.Remove(id);
        public void RemoveAt(int index) => ids.RemoveAt(index);
        public bool Contains(ObjectId id) => ids.Contains(id);
        public int IndexOf(ObjectId id) => ids.IndexOf(id);
        public void Clear() => ids.Clear();
        public void CopyTo(ObjectId[] array, int index) => ids.CopyTo(array, index);
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DBObjectCollection : IEnumerable<DBObject>
    {
        readonly List<DBObject> items = new List<DBObject>();
        public int Count => items.Count;
        public DBObject this[int index] => items[index];
        public int Add(DBObject o) { items.Add(o); return items.Count - 1; }
        public void Remove(DBObject o) => items.Remove(o);
        public bool Contains(DBObject o) => items.Contains(o);
        public void Clear() => items.Clear();
        public IEnumerator<DBObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An object of a database. Database-resident once added (AppendEntity, SymbolTable.Add, Database.AddObject).</summary>
    public abstract partial class DBObject : RXObject
    {
        internal long handle;
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public Database Database { get; internal set; }
        public Handle Handle => new Handle(handle);
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }
        public void Erase() => Erase(true);
        /// <summary>
        /// This stub sets the flag without checking how the object was opened, unlike AutoCAD,
        /// which requires the object to be open for write before it can be erased.
        /// </summary>
        public void Erase(bool erasing) => IsErased = erasing;
        /// <summary>A copy that belongs to no database.</summary>
        public override object Clone()
        {
            var c = (DBObject)MemberwiseClone();
            c.Database = null; c.handle = 0; c.OwnerId = ObjectId.Null; c.IsErased = false;
            c.CopyOwnData();
            return c;
        }
        /// <summary>Makes the copy's own lists independent of the original's.</summary>
        protected virtual void CopyOwnData() { }
        /// <summary>Called when the object joins a database (after it has its handle).</summary>
        internal virtual void OnAdded() { }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();
        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => id.obj is SymbolTableRecord r && records.Contains(r) && !r.IsErased;
        public ObjectId this[string name] => (Find(name) ?? throw new AcException(ErrorStatus.KeyNotFound, name)).ObjectId;
        internal SymbolTableRecord Find(string name) => records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Find(record.Name) != null) throw new AcException(ErrorStatus.DuplicateRecordName, record.Name);
            if (record.Database != null) throw new AcException(ErrorStatus.AlreadyInDb);
            records.Add(record);
            record.OwnerId = ObjectId;
            return Database.AddObject(record);
        }
        public IEnumerator<ObjectId> GetEnumerator() => records.Where(r => !r.IsErased).Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class BlockTable : SymbolTable { }
    public sealed class TextStyleTable : SymbolTable { }

    /// <summary>A block definition; "*Model_Space" and "*Paper_Space" are the layouts' blocks.</summary>
    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> entities = new List<Entity>();
        public Point3d Origin { get; set; } = Point3d.Origin;
        public bool IsLayout => Name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;
        public bool HasAttributeDefinitions => entities.Any(e => e is AttributeDefinition && !e.IsErased);
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Database != null) throw new AcException(ErrorStatus.AlreadyInDb);
            if (entity is BlockReference br && Database != null && br.BlockTableRecord.Database != Database) throw new AcException(ErrorStatus.WrongDatabase);
            entities.Add(entity);
            entity.OwnerId = ObjectId;
            return Database == null ? ObjectId.Null : Database.AddObject(entity);
        }
        /// <summary>Ids of the entities (erased ones left out), in drawing order.</summary>
        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override void OnAdded()
        {
            foreach (Entity e in entities) if (e.Database == null) { e.OwnerId = ObjectId; Database.AddObject(e); }
        }
    }

    public struct FontDescriptor
    {
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        { TypeFace = typeFace ?? ""; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily; }
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
    }

    public sealed class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "txt.shx";
        public string BigFontFileName { get; set; } = "";
        public FontDescriptor Font { get; set; } = new FontDescriptor("", false, false, 0, 0);
        public double TextSize { get; set; }
        public double PriorSize { get; set; } = 2.5;
        public double ObliquingAngle { get; set; }
        public double XScale { get; set; } = 1.0;
        /// <summary>Copies name and font settings of another style record.</summary>
        public void CopyFrom(RXObject other)
        {
            var r = (TextStyleTableRecord)other;
            Name = r.Name; FileName = r.FileName; BigFontFileName = r.BigFontFileName; Font = r.Font;
            TextSize = r.TextSize; PriorSize = r.PriorSize; ObliquingAngle = r.ObliquingAngle; XScale = r.XScale;
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public sealed class ResultBuffer : DisposableWrapper, IEnumerable<TypedValue>
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned) { Key = key; Value = value; IsCloned = isCloned; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
    }

    /// <summary>Source id to clone id, filled by the clone operations.</summary>
    public sealed class IdMapping : DisposableWrapper, IEnumerable<IdPair>
    {
        readonly Dictionary<ObjectId, IdPair> pairs = new Dictionary<ObjectId, IdPair>();
        public void Add(IdPair pair) => pairs[pair.Key] = pair;
        public bool Contains(ObjectId key) => pairs.ContainsKey(key);
        public IdPair this[ObjectId key] => pairs.TryGetValue(key, out IdPair p) ? p : throw new AcException(ErrorStatus.KeyNotFound);
        public IEnumerator<IdPair> GetEnumerator() => pairs.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class HostApplicationServices
    {
        /// <summary>The database commands work on: the active document's, unless stand-in code set another.</summary>
        public static Database WorkingDatabase { get; set; }
    }

    public class TransactionManager
    {
        readonly Stack<Transaction> open = new Stack<Transaction>();
        internal TransactionManager() { }
        public Transaction StartTransaction() { var t = new Transaction(this); open.Push(t); return t; }
        public Transaction TopTransaction => open.Count > 0 ? open.Peek() : null;
        public int NumberOfActiveTransactions => open.Count;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        internal void End(Transaction t) { if (open.Count > 0 && open.Peek() == t) open.Pop(); }
    }

    /// <summary>
    /// Opens objects. The stand-in's objects live in memory, so changes are made at once; ending a
    /// transaction without Commit (Abort or Dispose) erases the objects it added (AddNewlyCreatedDBObject).
    /// </summary>
    public class Transaction : DisposableWrapper
    {
        readonly TransactionManager manager;
        readonly List<DBObject> created = new List<DBObject>();
        bool ended;
        internal Transaction(TransactionManager m) { manager = m; }
        public TransactionManager TransactionManager => manager;
        /// <summary>
        /// Both open paths end in ObjectId.Open, which ignores the mode, so an object opened
        /// ForRead can still be changed here. AutoCAD throws eNotOpenForWrite when an object opened
        /// for read is modified.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Open(mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.Open(mode, openErased);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (add) created.Add(obj); else created.Remove(obj); }
        public void Commit() { if (!ended) { ended = true; manager.End(this); } }
        /// <summary>
        /// Only objects registered through AddNewlyCreatedDBObject are erased, and edits to
        /// existing objects remain. This is unlike AutoCAD, where aborting undoes every change made
        /// in the transaction.
        /// </summary>
        public void Abort()
        {
            if (ended) return;
            ended = true;
            foreach (DBObject o in created) o.Erase();
            manager.End(this);
        }
        protected override void DeleteUnmanagedObject() => Abort();
    }
}
