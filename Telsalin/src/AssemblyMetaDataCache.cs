using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The full names and namespaces of one assembly's public types.
/// </summary>
public class AssemblyMetaDataCache
{
    List<string> typeNames = new List<string>();
    HashSet<string> namespaces = new HashSet<string>();

    public AssemblyMetaDataCache(Assembly a)
    {
        // GetTypes rather than GetExportedTypes: a dynamic AssemblyBuilder has no exported-types list.
        foreach (Type t in a.GetTypes())
        {
            if (t.IsPublic)
            {
                typeNames.Add(t.FullName);
                namespaces.Add(t.Namespace);
            }
        }
    }

    public bool ContainsNamespace(string nsName)
    {
        return namespaces.Contains(nsName);
    }

    public void SearchExactMatch(string searchPattern, List<String> result)
    {
        foreach (string name in typeNames)
        {
            if (String.Equals(name, searchPattern, StringComparison.Ordinal)) result.Add(name);
        }
    }

    public void SearchPartialMatch(string searchPattern, List<String> result)
    {
        foreach (string name in typeNames)
        {
            if (name.StartsWith(searchPattern, StringComparison.Ordinal)) result.Add(name);
        }
    }

    /// <summary>
    /// Adds, once each, the names of t's members found with bFlags whose member type is in mTypes
    /// and whose name begins with sPattern.
    /// </summary>
    public static void GetMembers(Type t, MemberTypes mTypes, BindingFlags bFlags,
                                  string sPattern, List<string> sRetn)
    {
        foreach (MemberInfo m in t.GetMembers(bFlags))
        {
            if ((m.MemberType & mTypes) != 0 && m.Name.StartsWith(sPattern, StringComparison.Ordinal)
                && !sRetn.Contains(m.Name))
            {
                sRetn.Add(m.Name);
            }
        }
    }
}
