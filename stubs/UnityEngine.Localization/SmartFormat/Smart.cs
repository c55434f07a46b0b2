// Stand-in for Unity Localization's SmartFormat entry point Smart.Format: a small subset of
// SmartFormat. Placeholders: {0} (argument by index), {} (the first argument itself), {Name} and
// {Name.Sub} (public or private property, field or parameterless method, or dictionary key, read
// from the first argument), an optional ":format" passed to IFormattable.ToString, and
// {value:choose(a|b|c):x|y|z[|default]}. A placeholder that cannot be read throws, as SmartFormat does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine.Localization.SmartFormat
{
    public static class Smart
    {
        private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        public static string Format(string format, params object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }
            return FormatWith(format, args, args.Length > 0 ? args[0] : null);
        }

        private static string FormatWith(string format, object[] args, object current)
        {
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                if (c == '{')
                {
                    int end = Closing(format, i, '{', '}');
                    if (end < 0)
                    {
                        throw new FormatException("Smart.Format: unclosed '{' at " + i + " in \"" + format + "\"");
                    }
                    result.Append(Placeholder(format.Substring(i + 1, end - i - 1), args, current));
                    i = end + 1;
                }
                else if (c == '}')
                {
                    throw new FormatException("Smart.Format: unexpected '}' at " + i + " in \"" + format + "\"");
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }

        private static string Placeholder(string content, object[] args, object current)
        {
            int colon = TopLevelIndex(content, ':');
            string selector = colon < 0 ? content : content.Substring(0, colon);
            string format = colon < 0 ? null : content.Substring(colon + 1);
            object value = Select(selector.Trim(), args, current);

            // Only the choose formatter is recognised here; any other formatter, such as
            // plural(...) or list(...), is handed to IFormattable.ToString as a plain format
            // string, whereas the SmartFormat in Unity Localization has those formatters built in.
            if (format != null && format.StartsWith("choose("))
            {
                return Choose(value, format);
            }
            return Text(value, format);
        }

        private static object Select(string selector, object[] args, object current)
        {
            if (selector.Length == 0)
            {
                return current;
            }
            string[] parts = selector.Split('.');
            object value = current;
            for (int p = 0; p < parts.Length; p++)
            {
                int index;
                if (p == 0 && int.TryParse(parts[p], NumberStyles.None, CultureInfo.InvariantCulture, out index))
                {
                    if (index >= args.Length)
                    {
                        throw new FormatException("Smart.Format: no argument at index " + index);
                    }
                    value = args[index];
                }
                else
                {
                    value = Member(value, parts[p]);
                }
            }
            return value;
        }

        private static object Member(object target, string name)
        {
            if (target == null)
            {
                throw new FormatException("Smart.Format: could not evaluate the selector \"" + name + "\" on null");
            }
            IDictionary dictionary = target as IDictionary;
            if (dictionary != null && dictionary.Contains(name))
            {
                return dictionary[name];
            }
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, MemberFlags);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property.GetValue(target);
                }
                FieldInfo field = type.GetField(name, MemberFlags);
                if (field != null)
                {
                    return field.GetValue(target);
                }
                MethodInfo method = type.GetMethod(name, MemberFlags, null, Type.EmptyTypes, null);
                if (method != null && method.ReturnType != typeof(void))
                {
                    return method.Invoke(target, null);
                }
            }
            throw new FormatException("Smart.Format: could not evaluate the selector \"" + name + "\" on " + target.GetType().Name);
        }

        // choose(a|b|c):x|y|z picks the output at the position of the option equal to the value's
        // text; one output more than the options is the default.
        private static string Choose(object value, string format)
        {
            int close = Closing(format, "choose".Length, '(', ')');
            if (close < 0 || close + 1 >= format.Length || format[close + 1] != ':')
            {
                throw new FormatException("Smart.Format: malformed choose in \"" + format + "\"");
            }
            string[] options = format.Substring("choose(".Length, close - "choose(".Length).Split('|');
            string[] outputs = SplitTopLevel(format.Substring(close + 2), '|');
            string text = value == null ? "null" : Text(value, null);
            for (int i = 0; i < options.Length && i < outputs.Length; i++)
            {
                if (options[i] == text)
                {
                    return FormatWith(outputs[i], new[] { value }, value);
                }
            }
            if (outputs.Length == options.Length + 1)
            {
                return FormatWith(outputs[options.Length], new[] { value }, value);
            }
            throw new FormatException("Smart.Format: choose has no option for \"" + text + "\"");
        }

        private static string Text(object value, string format)
        {
            if (value == null)
            {
                return "";
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(string.IsNullOrEmpty(format) ? null : format, CultureInfo.CurrentCulture);
            }
            return value.ToString();
        }

        private static int Closing(string text, int open, char openChar, char closeChar)
        {
            int depth = 0;
            for (int i = open; i < text.Length; i++)
            {
                if (text[i] == openChar)
                {
                    depth++;
                }
                else if (text[i] == closeChar)
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static int TopLevelIndex(string text, char wanted)
        {
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '{' || c == '(')
                {
                    depth++;
                }
                else if (c == '}' || c == ')')
                {
                    depth--;
                }
                else if (c == wanted && depth == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string[] SplitTopLevel(string text, char separator)
        {
            List<string> parts = new List<string>();
            int start = 0;
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts.ToArray();
        }
    }
}
