/*
 * Static helpers: a null-or-empty string test, a Hashtable built from alternating key and value
 * arguments, and a comparison that orders int-keyed pairs by key.
 */
using System.Collections;
using System.Collections.Generic;

public class Utils
{
    public static bool IsEmpty(string value)
    {
        return string.IsNullOrEmpty(value);
    }

    // A Hashtable of the given key, value, key, value... pairs.
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashtable = new Hashtable();
        // An odd last argument is dropped, and a repeated key makes Add throw.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hashtable.Add(args[i], args[i + 1]);
        }
        return hashtable;
    }

    public static int CompareKey(KeyValuePair<int, string> a, KeyValuePair<int, string> b)
    {
        return a.Key.CompareTo(b.Key);
    }
}
