/*
 * Builds dictionary keys from a stack of nested group prefixes, held in one static StringBuilder.
 * AddGroupPrefix and RemoveGroupPrefix push and pop path segments. The property methods add a name
 * to the current path only for as long as one lookup takes, then remove it. All state is static
 * and shared, so nested calls must pair every add with a remove, and Reset clears any leftover
 * path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SerializerHelper {
    private static List<int> _prefixLengths = new List<int>();
    private static StringBuilder builder = new StringBuilder();

    private static string _openBrackets = ".[";
    private static string _closeBrackets = "]";

    public static void Reset()
    {
        _prefixLengths.Clear();
        builder.Remove(0, builder.Length);
    }

    /// <summary>
    /// For example, ("players", 2) appends "players.[2]" and records its length, 11, so the segment
    /// can be popped later.
    /// </summary>
    public static void AddGroupPrefix(string groupPrefixName, int groupPrefixIndex)
    {
        int prevLength = builder.Length;
        builder.Append(groupPrefixName).Append(_openBrackets).Append(groupPrefixIndex).Append(_closeBrackets);
        _prefixLengths.Add(builder.Length - prevLength);
    }

    /// <summary>
    /// The last segment starts after the lengths of all earlier segments. With no segment pushed,
    /// indexing the list throws.
    /// </summary>
    public static void RemoveGroupPrefix()
    {
        int charsToRemove = 0;
        for (int i = 0; i < _prefixLengths.Count - 1; i++)
        {
            charsToRemove += _prefixLengths[i];
        }
        builder.Remove(charsToRemove, _prefixLengths[_prefixLengths.Count - 1]);
        _prefixLengths.RemoveAt(_prefixLengths.Count - 1);
    }

    /// <summary>
    /// The key is the current path plus prefix, for example "players.[2]score". The builder is
    /// trimmed back so the path is unchanged afterwards.
    /// </summary>
    public static void SerializeProperty(ref Dictionary<string, object> serialDict, string prefix, object targetObject)
    {
        int prevLength = builder.Length;
        builder.Append(prefix);
        serialDict[builder.ToString()] = targetObject;
        builder.Remove(prevLength, builder.Length - prevLength);
    }

    /// <summary>
    /// An absent key throws from the dictionary indexer. CheckProperty can test for the key first.
    /// </summary>
    public static object DeserializeProperty(ref Dictionary<string, object> serialDict, string prefix)
    {
        int prevLength = builder.Length;
        builder.Append(prefix);
        object result = serialDict[builder.ToString()];
        builder.Remove(prevLength, builder.Length - prevLength);

        return result;
    }

    /// <summary>
    /// A key that is present but holds null counts as missing.
    /// </summary>
    internal static bool CheckProperty(Dictionary<string, object> serialDict, string prefix)
    {
        int prevLength = builder.Length;

        builder.Append(prefix);
        bool result = serialDict.ContainsKey(builder.ToString()) && serialDict[builder.ToString()] != null;

        builder.Remove(prevLength, builder.Length - prevLength);
        return result;
    }
}
