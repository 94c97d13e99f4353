/*
 * Keeps a set of distinct assemblies, each mapped to an optional AssemblyMetaDataCache, and
 * answers namespace, type, name-search and member queries over them. The metadata caches are
 * either built in the constructor or left null and then built all at once by InitMetaDataCache on
 * the first ContainsNamespace, search or GetMembers call. GetType and FilterDynamicAssemblies use
 * only the keys and never start that build.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

public class AssemblyCache
{
    /// <summary>
    /// True once every key present at that moment has a cache; false means InitMetaDataCache still
    /// has to build them.
    /// </summary>
    protected bool metaDataCacheInitialised;
    /// <summary>
    /// Keys are unique non-null assemblies; a null value means no metadata cache exists for that
    /// assembly yet.
    /// </summary>
    protected Dictionary<Assembly, AssemblyMetaDataCache> assemblyDict;


    /// <summary>
    /// Runs once: builds a fresh cache for every current key into a new dictionary and swaps it in,
    /// so caches that already existed are replaced too. Later calls return at once, even if keys
    /// were added since.
    /// </summary>
    protected void InitMetaDataCache()
    {
        if (!metaDataCacheInitialised)
        {
            var tmpDict = new Dictionary<Assembly, AssemblyMetaDataCache>();

            foreach (var a in assemblyDict.Keys)
            {
                tmpDict.Add(a, new AssemblyMetaDataCache(a));
            }
            metaDataCacheInitialised = true;
            assemblyDict = tmpDict;
        }
    }


    /// <summary>
    /// Null entries and duplicates are dropped. With supressMetaDataCaching false, every cache is
    /// built now and the flag is true; with it true, the values stay null and the flag stays false,
    /// which defers the build to the first query.
    /// </summary>
    public AssemblyCache(
        Assembly[] assemblies,
        [MarshalAs(UnmanagedType.U1)] bool supressMetaDataCaching)
    {
        metaDataCacheInitialised = (false == supressMetaDataCaching);
        assemblyDict = new Dictionary<Assembly, AssemblyMetaDataCache>();
        Assembly tmpAssembly;

        for (int i = 0; i < assemblies.Length; ++i)
        {
            tmpAssembly = assemblies[i];
            if (tmpAssembly != null)
            {
                if (!(assemblyDict.ContainsKey(tmpAssembly)))
                {
                    if (supressMetaDataCaching)
                    {
                        assemblyDict.Add(tmpAssembly, null);
                    }
                    else
                    {
                        assemblyDict.Add(tmpAssembly, new AssemblyMetaDataCache(tmpAssembly));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Behaves like the other constructor given true: distinct non-null assemblies are stored with
    /// null caches, which are built lazily on first use.
    /// </summary>
    public AssemblyCache(Assembly[] assemblies)
    {
        metaDataCacheInitialised = false;
        assemblyDict = new Dictionary<Assembly, AssemblyMetaDataCache>();

        for (int i = 0; i < assemblies.Length; ++i)
        {
            Assembly tmpAssembly = assemblies[i];
            if (tmpAssembly != null)
            {
                if (!(assemblyDict.ContainsKey(tmpAssembly)))
                {
                    assemblyDict.Add(tmpAssembly, null);
                }
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ContainsNamespace(string nsName)
    {
        InitMetaDataCache();
        // Returns true at the first cache that reports nsName; an empty set or no match gives
        // false.
        foreach (AssemblyMetaDataCache tmpAssemblyMetaData in
                 assemblyDict.Values)
        {
            if ((tmpAssemblyMetaData != null) &&
                tmpAssemblyMetaData.ContainsNamespace(nsName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tries each assembly in the dictionary's enumeration order and returns the first non-null
    /// Assembly.GetType result, or null.
    /// </summary>
    public Type GetType(string typeName)
    {
        Type result;

        foreach (Assembly tmpAsm in assemblyDict.Keys)
        {
            result = tmpAsm.GetType(typeName);

            if (null != result)
            {
                return result;
            }
        }
        return null;
    }


    /// <summary>
    /// The same result list is handed to every non-null cache in turn.
    /// </summary>
    public void SearchExactMatch(string searchPattern, List<String> result)
    {
        InitMetaDataCache();
        // An assembly added later by FilterDynamicAssemblies has a null cache and is skipped.
        foreach (AssemblyMetaDataCache tmpCache in assemblyDict.Values)
        {
            if (tmpCache != null)
            {
                tmpCache.SearchExactMatch(searchPattern, result);
            }
        }
    }

    public void SearchPartialMatch(string searchPattern, List<String> result)
    {
        InitMetaDataCache();
        foreach (AssemblyMetaDataCache tmpCache in assemblyDict.Values)
        {
            if (tmpCache != null)
            {
                tmpCache.SearchPartialMatch(searchPattern, result);
            }
        }
    }

    /// <summary>
    /// Get members of interest of class t.
    /// </summary>
    public void GetMembers(Type t, MemberTypes mTypes, BindingFlags bFlags,
                           string sPattern, List<string> sRetn)
    {
        AssemblyMetaDataCache tmpCache = null;

        InitMetaDataCache();
        // Only whether the lookup succeeds matters, because the member query is a static call that
        // ignores tmpCache.
        if (assemblyDict.TryGetValue(t.Assembly, out tmpCache))
        {
            AssemblyMetaDataCache.GetMembers(t, mTypes, bFlags,
                                             sPattern, sRetn);
        }
    }

    /// <summary>
    /// With keep_dynamic zero, drops every assembly for which AssemblyCodeBase returns null; any
    /// other value keeps them.
    /// </summary>
    public void FilterDynamicAssemblies(AssemblyBuilder assemblyBuilder,
                                        uint keep_dynamic)
    {
        if (0 == keep_dynamic)
        {
            // Removals are collected first because changing a Dictionary while enumerating its
            // Keys throws InvalidOperationException.
            var toDelete = new List<Assembly>();
            foreach (var assembly in assemblyDict.Keys)
            {
                if (null == BridgeNative.AssemblyCodeBase(assembly))
                {
                    toDelete.Add(assembly);
                }
            }
            foreach (var assembly in toDelete)
            {
                assemblyDict.Remove(assembly);
            }
        }

        if ((assemblyBuilder != null) && !(assemblyDict.ContainsKey(assemblyBuilder)))
        {
            // The builder is added with no metadata; one that is already a key is skipped.
            assemblyDict.Add(assemblyBuilder, null);
        }
    }

}
