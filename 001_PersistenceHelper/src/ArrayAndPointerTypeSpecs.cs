/*
 * Describes array and pointer types as wrappers around another type description. Each reports its
 * own node kind, adds a kind-specific suffix to the wrapped type's name, and builds its qualified
 * name from that suffixed name plus the wrapped type's scope.
 */
using System;
using DALTAVO.Core.PersistenceHelper;

internal sealed class ArrayTypeSpec : WrappedTypeSpec
{
    public ArrayTypeSpec(TypeSpec baseType)
        : base(baseType)
    {}

    public override NodeKind Kind
    {
        get
        {
            return NodeKind.Array;
        }
    }

    public override string Name
    {
        get
        {
            // base.Name is the wrapped type's name, because WrappedTypeSpec forwards it, so nested
            // wrappers stack their suffixes.
            return base.Name + InfrastructureStrings.ArrayTypeNameSuffix;
        }
    }

    public override string QualifiedName
    {
        get
        {
            // Unlike TypeSpec.QualifiedName, this value is rebuilt on every read, so a later scope
            // change on the wrapped type shows up here.
            return this.Name + InfrastructureStrings.AssemblyNameSuffix + this.Scope.Value;
        }
    }
}

internal sealed class PointerTypeSpec : WrappedTypeSpec
{
    public PointerTypeSpec(TypeSpec baseType)
        : base(baseType)
    {}

    public override NodeKind Kind
    {
        get
        {
            return NodeKind.Pointer;
        }
    }

    public override string Name
    {
        get
        {
            return base.Name + InfrastructureStrings.PointerTypeNameSuffix;
        }
    }

    public override string QualifiedName
    {
        get
        {
            return this.Name + InfrastructureStrings.AssemblyNameSuffix + this.Scope.Value;
        }
    }

}
