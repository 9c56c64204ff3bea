/*
 * Parses the flat brace text written by ItemInstance.SerializeToString, and similar list text,
 * into string dictionaries and lists. It does not parse JSON fully: values are not unquoted or
 * typed, and nested objects and arrays come back as raw substrings for a further call to parse.
 * Both methods drop the outer bracket pair, then walk the inner text one item at a time. A value
 * ends at the matching close bracket, found by depth counting, or at the next comma. They assume
 * items are separated by exactly a comma and one space.
 */
using UnityEngine;
using System.Collections.Generic;

public class JSONHelper
{
    /// <summary>
    /// Returns null for a null source, and an empty dictionary for "{}". A source shorter than two
    /// characters after trimming makes Substring throw. A repeated key makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> ConvertStringToDict(string source)
    {
        Dictionary<string, string> deserialized = new Dictionary<string, string>();

        if (source == null) return null;

        string serializedString = source.Trim();
        // Strips the first and last characters, which are assumed to be the enclosing braces.
        serializedString = serializedString.Substring(1, serializedString.Length - 2);

        int pos = 0;
        while (pos < serializedString.Length)
        {
            int valueStartPos = serializedString.IndexOf(':', pos);
            int valueEndPos;
            // The key is everything from pos to the next colon, trimmed. This Trim also absorbs
            // the space left after a bracketed value, because pos only skips two characters.
            string key = serializedString.Substring(pos, valueStartPos - pos).Trim();

            valueStartPos++;

            while (serializedString[valueStartPos] == ' ')
                valueStartPos++;

            string val;
            switch (serializedString[valueStartPos])
            {
                // Depth counting pairs a nested value with its own closing brace, and the value
                // keeps both braces. For example, in "a : 1, b : {c : 2}", key b gets "{c : 2}".
                case '{':
                    valueEndPos = valueStartPos;
                    int counter = 1;
                    while (counter > 0)
                    {
                        valueEndPos++;
                        switch (serializedString[valueEndPos])
                        {
                            case '{':
                                counter++;
                                break;
                            case '}':
                                counter--;
                                break;
                            default:
                                break;
                        }
                    }

                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos + 1);
                    break;
                case '[':
                    valueEndPos = valueStartPos;
                    counter = 1;
                    while (counter > 0)
                    {
                        valueEndPos++;
                        switch (serializedString[valueEndPos])
                        {
                            case '[':
                                counter++;
                                break;
                            case ']':
                                counter--;
                                break;
                            default:
                                break;
                        }
                    }

                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos + 1);
                    break;
                default:
                    // A plain value runs up to the next comma, or to the end of the text for the
                    // last pair. In "a : 1, b : 2", a gets "1".
                    valueEndPos = serializedString.IndexOf(',', valueStartPos);
                    if (valueEndPos == -1)
                        valueEndPos = serializedString.Length;
                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos);
                    break;
            }

            deserialized.Add(key, val);

            // Skips the comma and the following space after a plain value. After a bracketed value
            // it skips the closing bracket and the comma. For the last value, pos passes the
            // length and the loop ends.
            pos = valueEndPos + 2;
        }

        return deserialized;
    }

    /// <summary>
    /// Works like ConvertStringToDict without keys. For example, "[x, {y : 1}]" gives "x" and "{y :
    /// 1}". A null source throws, since there is no null check.
    /// </summary>
    public static List<string> ConvertStringToList(string source)
    {
        List<string> deserialized = new List<string>();

        string serializedString = source.Trim();
        serializedString = serializedString.Substring(1, serializedString.Length - 2);

        int pos = 0;
        while (pos < serializedString.Length)
        {
            int valueStartPos = pos;

            // Skips the space left by the +2 step after a bracketed element.
            while (serializedString[valueStartPos] == ' ')
                valueStartPos++;

            int valueEndPos;
            string val;
            switch (serializedString[valueStartPos])
            {
                case '{':
                    valueEndPos = valueStartPos;
                    int counter = 1;
                    while (counter > 0)
                    {
                        valueEndPos++;
                        switch (serializedString[valueEndPos])
                        {
                            case '{':
                                counter++;
                                break;
                            case '}':
                                counter--;
                                break;
                            default:
                                break;
                        }
                    }


                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos + 1);
                    break;
                case '[':
                    valueEndPos = valueStartPos;
                    counter = 1;
                    while (counter > 0)
                    {
                        valueEndPos++;
                        switch (serializedString[valueEndPos])
                        {
                            case '[':
                                counter++;
                                break;
                            case ']':
                                counter--;
                                break;
                            default:
                                break;
                        }
                    }

                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos + 1);
                    break;
                default:
                    valueEndPos = serializedString.IndexOf(',', valueStartPos);
                    if (valueEndPos == -1)
                        valueEndPos = serializedString.Length;
                    val = serializedString.Substring(valueStartPos, valueEndPos - valueStartPos);
                    break;
            }

            deserialized.Add(val);

            pos = valueEndPos + 2;
        }

        return deserialized;
    }
}
