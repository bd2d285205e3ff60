/*
 * Models named type descriptions. TypeSpec holds a scope and caches a qualified name built from
 * its name, a suffix and the scope value. WrappedTypeSpec forwards name, scope and qualified name
 * to the type it wraps, so derived wrappers only add their own kind and suffix.
 */
using System;
using DALTAVO.Core.PersistenceHelper;

internal class ParseState
{
    public StorageKind Signature;
    public int StartOffset;
    public int EndOffset;
    public int Mode;
    public int Length;
    public TypeSpec Reference;
    public int Position;
}

internal class TypeSpec : NamedItem
{
    private StringHolder _scope;
    private string _qualifiedName;
    public int Rank;

    /// <summary>
    /// IsLocal, IsNested and IsByRef all derive from Kind, so an array or pointer wrapper reports
    /// false for all three.
    /// </summary>
    public virtual NodeKind Kind
    {
        get { return NodeKind.Local; }
    }

    public bool IsLocal
    {
        get { return this.Kind == NodeKind.Local; }
    }

    public bool IsNested
    {
        get { return this.Kind == NodeKind.Nested; }
    }

    public bool IsByRef
    {
        get { return this.Kind == NodeKind.ByRef; }
    }

    public virtual StringHolder Scope
    {
        get { return _scope; }
        set { _scope = value; }
    }

    public virtual string QualifiedName
    {
        get
        {
            // The value is cached on first read, so later changes to Scope or Name are not
            // reflected; Scope must be non-null by then.
            if (_qualifiedName == null)
            {
                _qualifiedName = base.Name + InfrastructureStrings.AssemblyNameSuffix + this.Scope.Value;
            }
            return _qualifiedName;
        }
    }

    public TypeSpec(string name)
        : base(name)
    {
    }
}

internal abstract class WrappedTypeSpec : TypeSpec
{
    private TypeSpec _parentDescription;

    public TypeSpec ParentDescription
    {
        get { return _parentDescription; }
    }

    public override string Name
    {
        get { return _parentDescription.Name; }
        // The name always comes from the wrapped type, so it cannot be replaced on the wrapper.
        set { throw new NotSupportedException(InfrastructureStrings.CannotSetWrappedTypeName); }
    }

    public override string QualifiedName
    {
        get { return _parentDescription.QualifiedName; }
    }

    public override StringHolder Scope
    {
        get { return _parentDescription.Scope; }
        // Setting the scope on a wrapper changes the wrapped type's scope, which every wrapper of
        // it shares.
        set { _parentDescription.Scope = value; }
    }

    internal WrappedTypeSpec(TypeSpec parentDescription)
        : base(string.Empty)
    {
        _parentDescription = parentDescription;
    }
}
