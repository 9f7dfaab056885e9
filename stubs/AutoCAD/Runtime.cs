// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime namespace (commands, extension applications,
// runtime classes, AutoCAD exceptions), written from the calls of the plug-ins in this repository.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPaperSpace = 64, NoTileMode = 128, Session = 0x200000 }

    /// <summary>Marks a method as the command <see cref="GlobalName"/>; the host (acad.exe) runs it by that name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(groupName, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName; GlobalName = globalName; LocalizedNameId = localizedNameId; Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>Names the class whose Initialize/Terminate the host calls (without it the host takes every IExtensionApplication class).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>Names a class holding commands (without any the host searches every class).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Base of the wrappers; the stand-in's objects live in managed memory only, so there is no unmanaged object.</summary>
    public abstract class DisposableWrapper : IDisposable
    {
        public IntPtr UnmanagedObject => IntPtr.Zero;
        public bool IsDisposed { get; private set; }
        public void Dispose() { if (!IsDisposed) { IsDisposed = true; DeleteUnmanagedObject(); } }
        protected virtual void DeleteUnmanagedObject() { }
    }

    public abstract class RXObject : DisposableWrapper, ICloneable
    {
        public static RXClass GetClass(Type type) => RXClass.Of(type);
        public virtual object Clone() => MemberwiseClone();
    }

    /// <summary>The runtime class of a type: one instance per type, so Equals compares the exact class.</summary>
    public sealed class RXClass : RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        readonly Type type;
        RXClass(Type type) { this.type = type; }
        internal static RXClass Of(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        /// <summary>"AcDb" and the class name (DBText is AcDbText).</summary>
        public string Name => "AcDb" + (type.Name == "DBText" ? "Text" : type.Name);
        /// <summary>The DXF name used by selection filters (LINE, LWPOLYLINE, TEXT, MTEXT, INSERT, ...); empty for non-entities.</summary>
        public string DxfName => Autodesk.AutoCAD.DatabaseServices.Entity.DxfNameOf(type);
        public bool IsDerivedFrom(RXClass other) => other.type.IsAssignableFrom(type);
        public override bool Equals(object obj) => obj is RXClass c && c.type == type;
        public override int GetHashCode() => type.GetHashCode();
        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0, NotApplicable, InvalidInput, InvalidExtents, KeyNotFound, DuplicateRecordName, DuplicateKey, NullObjectId,
        WasErased, WrongDatabase, NotInDatabase, AlreadyInDb, FileNotFound, FilerError, BadDwgHeader, InvalidDwgVersion, NoDatabase, NoActiveTransactions
    }

    /// <summary>AutoCAD's own exception, carrying an <see cref="ErrorStatus"/>.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : this(errorStatus, null) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message ?? "e" + errorStatus) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
        public override string ToString() => "Autodesk.AutoCAD.Runtime.Exception: e" + ErrorStatus + (Message == "e" + ErrorStatus ? "" : ": " + Message) + Environment.NewLine + StackTrace;
    }
}
