/*
 * Converts ArrayLists to typed lists and deep copies object graphs by reflection, copying every
 * field down the class chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public static class Extensions
{
    public static List<Definition> ArrayToList(this ArrayList list)
    {
        return ArrayToList<Definition>(list);
    }

    public static List<T> ArrayToList<T>(this ArrayList list)
    {
        List<T> result = new List<T>();
        foreach (object item in list)
        {
            // An item of another type throws InvalidCastException.
            result.Add((T)item);
        }
        return result;
    }

    // A copy of the object and of every object it refers to, so that changing the copy leaves the original as it was.
    public static T DeepClone<T>(this T source)
    {
        return (T)Clone(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
    }

    private static object Clone(object source, Dictionary<object, object> copies)
    {
        // Strings, types, primitives and enums are returned as they are.
        if (source == null || source is string || source is Type || source.GetType().IsPrimitive || source.GetType().IsEnum)
        {
            return source;
        }
        object copy;
        // Copies are keyed by reference, so an object met twice is copied once and a cycle ends at
        // its first copy.
        if (copies.TryGetValue(source, out copy))
        {
            return copy;
        }
        Array array = source as Array;
        copy = array != null ? array.Clone() : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
        // Recorded before the fields are copied, so a field pointing back at source finds this
        // copy instead of recursing forever.
        copies.Add(source, copy);
        if (array != null)
        {
            for (int i = 0; i < array.Length; i++)
            {
                ((Array)copy).SetValue(Clone(array.GetValue(i), copies), i);
            }
            return copy;
        }
        for (Type type = source.GetType(); type != null; type = type.BaseType)
        {
            // DeclaredOnly with the BaseType walk reaches each level's private fields once.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                field.SetValue(copy, Clone(field.GetValue(source), copies));
            }
        }
        return copy;
    }
}
