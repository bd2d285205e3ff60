/*
 * Turns type descriptions into runtime types and supplies a reflection binder that accepts only
 * exact type matches. TypeResolver hooks the domain's assembly-resolve event once, in its static
 * constructor, so a lookup naming this assembly is answered with it. ResolveType tries the
 * qualified name before the bare name. TypeMatchBinder holds an expected return type and optional
 * generic arguments. Its overrides pick the first field, method or property whose types equal the
 * requested ones, closing generic definitions before comparing, with no widening, no base-type
 * matching and no argument reordering.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Security.Permissions;

sealed class TypeResolver
{
    static TypeResolver()
    {
        // The static constructor runs before the first use of this class, so the handler is in
        // place before any ResolveType call.
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
    }

    internal static Type ResolveType(TypeSpec baseType)
    {
        Type resolvedType;

        Type incomingType = Type.GetType(baseType.QualifiedName);
        if (incomingType == null)
        {
            // Fallback when the assembly-qualified lookup fails, using the plain name only.
            resolvedType = Type.GetType(baseType.Name);
            if (resolvedType == null)
            {
                // Only a bare name of exactly "System.Data" escapes the exception; ResolveType
                // then returns null instead of a type.
                if (baseType.Name != "System.Data")
                {
                    throw new InvalidOperationException(String.Format(DALTAVO.Core.PersistenceHelper.Resources.AssertAssemblyFailure, baseType.QualifiedName));
                }

            }

        }
        else
        {

            resolvedType = incomingType;
        }

        return resolvedType;
    }

    internal static Type[] ResolveTypes(TypeSpec[] baseTypes)
    {
        Type[] types = new Type[baseTypes.Length];
        // The result array matches the input order and length; the first failing entry throws and
        // discards the whole result.
        for (int i = 0; i < baseTypes.Length; i++)
        {
            types[i] = ResolveType(baseTypes[i]);
        }

        return types;
    }

    static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
        Assembly ownAssembly = typeof(TypeResolver).Assembly;
        // Only an exact full-name match is answered; returning null leaves the request to other
        // handlers or to the normal failure.
        if (args.Name == ownAssembly.FullName)
            return ownAssembly;
        else
            return null;
    }
}

internal sealed class TypeMatchBinder : Binder
{
    #region Private members
    Type _returnType;
    Type[] _genericArguments;
    bool _isGeneric;
    #endregion
    #region Constructors
    public TypeMatchBinder(Type returnType)
        : base()
    {
        _returnType = returnType;

    }

    public TypeMatchBinder(Type returnType, Type[] genericArguments)
        : base()
    {
        _returnType = returnType;
        _genericArguments = genericArguments;
        // _isGeneric is true only when the second constructor gets a non-empty array; the first
        // constructor leaves _genericArguments null.
        _isGeneric = genericArguments != null && genericArguments.Length > 0;
    }
    #endregion

    #region Overrides
    public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture)
    {
        for (int i = 0; i < match.Length; ++i)
        {
            FieldInfo m = match[i];
            // A null value fits reference fields and Nullable<T> fields; otherwise the runtime
            // type must equal the field type, so an int value skips long or object fields.
            if (value == null ? !m.FieldType.IsValueType || Nullable.GetUnderlyingType(m.FieldType) != null : m.FieldType.Equals(value.GetType()))
            {
                return m;
            }
        }
        return null;

    }

    public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state)
    {


        // No state is needed because arguments are never reordered by name; see
        // ReorderArgumentArray.
        state = null;

        foreach (MethodBase m in match)
        {
            if (_isGeneric != m.IsGenericMethodDefinition)
            {
                continue;
            }

            MethodBase bound = m;
            if (_isGeneric)
            {
                try
                {
                    // MakeGenericMethod throws when the argument count or constraints don't fit,
                    // and that candidate is skipped.
                    bound = ((MethodInfo)m).MakeGenericMethod(_genericArguments);
                }
                catch (System.Exception)
                {
                    continue;
                }
            }

            ParameterInfo[] parameterCollection = bound.GetParameters();

            if (ParameterValuesValid(parameterCollection, args))
            {
                return bound;
            }
        }


        return null;


    }




    public override object ChangeType(object value, Type type, CultureInfo culture)
    {
        try
        {
            // Exceptions other than InvalidCastException, such as FormatException or
            // OverflowException, pass through to the caller.
            return Convert.ChangeType(value, type);
        }
        catch (InvalidCastException)
        {
            return null;
        }
    }

    /// <summary>
    /// BindToMethod never reorders args, so there is nothing to restore here.
    /// </summary>
    public override void ReorderArgumentArray(ref object[] args, object state)
    {
        // Do nothing
    }




    public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers)
    {
        foreach (MethodBase candidate in match)
        {
            MethodBase m = candidate;
            if (_isGeneric != m.IsGenericMethodDefinition)
            {
                continue;
            }

            // Checking arity first avoids a MakeGenericMethod attempt that is bound to fail.
            if (_isGeneric && (m.GetGenericArguments().Length != _genericArguments.Length))
            {
                continue;
            }

            if (m is MethodInfo)
            {
                MethodInfo mi = (MethodInfo)m;
                if (_isGeneric)
                {
                    try
                    {
                        // m is replaced too, so the parameter check below reads the closed
                        // method's parameters. For example, T Get<T>(T) closed with string becomes
                        // string Get(string).
                        m = mi = mi.MakeGenericMethod(_genericArguments);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }

                // The return type must equal _returnType exactly; constructors are not MethodInfo
                // and skip this check.
                if (!mi.ReturnType.Equals(_returnType))
                {
                    continue;
                }
            }



            if (ParameterTypesMatch(m.GetParameters(), types))
            {
                return m;
            }
        }

        return null;
    }


    public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, ParameterModifier[] modifiers)
    {
        foreach (PropertyInfo pi in match)
        {
            // This compares with the returnType argument, not the _returnType field held by the
            // binder.
            if (pi.PropertyType.Equals(returnType))
            {
                if (ParameterTypesMatch(pi.GetIndexParameters(), indexes))
                {
                    return pi;
                }
            }
        }
        return null;
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Checks if the principal types contained in the args list 
    /// is supported by the method arguments list
    /// </summary>
    private bool ParameterValuesValid(ParameterInfo[] parameterCollection, object[] args)
    {
        // Equal counts are required, so optional parameters and params arrays are never matched by
        // omission.
        if (parameterCollection.Length != args.Length)
            return false;

        // see if all params are valid
        for (int i = 0; i < parameterCollection.Length; ++i)
        {
            // For example, an int? parameter accepts null, while an object parameter rejects "x"
            // because string does not equal object.
            if (args[i] == null)
            {
                // null fits any parameter that can hold it
                if (parameterCollection[i].ParameterType.IsValueType && Nullable.GetUnderlyingType(parameterCollection[i].ParameterType) == null)
                    return false;
            }
            else if (!(parameterCollection[i].ParameterType.Equals(args[i].GetType())))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Check the base types are congruent with each other
    /// </summary>
    private static bool ParameterTypesMatch(ParameterInfo[] parameterCollection, Type[] types)
    {
        if (parameterCollection.Length != types.Length)
            return false;

        // see if all params are valid
        for (int i = 0; i < parameterCollection.Length; ++i)
        {
            // Types must be identical; a derived or convertible type does not count as a match.
            if (!(parameterCollection[i].ParameterType.Equals(types[i])))
                return false;
        }
        return true;
    }
    #endregion
}
