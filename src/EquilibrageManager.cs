using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The balancing table ("équilibrage"): every tuning value the game reads by key, from
/// Resources/Balancing/Equilibrage.csv. Header: KEY,DIFFICULTY_0,...,DIFFICULTY_n. A row holds
/// either one value, used at every difficulty, or one value per difficulty column, picked with
/// DataManager.CurrentDifficultyLvl. Lists inside a value are separated by '~'. The table loads on
/// first use, so the static accessors work before this manager wakes.
/// </summary>
public class EquilibrageManager : Singleton<EquilibrageManager>
{
    private const string TablePath = "Balancing/Equilibrage";
    private const char ListSeparator = '~';

    private static Dictionary<string, string[]> _table;
    private static int _numberOfDifficulties;

    /// <summary>
    /// Number of difficulty columns of the table; level 0 is the stream mode, 1 and up the menu's
    /// choices.
    /// </summary>
    public int NumberOfDifficulties
    {
        get
        {
            Load();
            return _numberOfDifficulties;
        }
    }

    private static void Load()
    {
        if (_table != null)
            return;

        string[] lines = Resources.Load<TextAsset>(TablePath).text.Split('\n');
        _numberOfDifficulties = lines[0].Trim().Split(',').Length - 1;
        _table = new Dictionary<string, string[]>();
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0)
                continue;

            string[] cells = line.Split(',');
            _table[cells[0]] = cells.Skip(1).Where(c => c.Length > 0).ToArray();
        }
    }

    /// <summary>
    /// The stored text of a key at the current difficulty.
    /// </summary>
    private static string Text(string key)
    {
        Load();
        string[] values = _table[key];
        if (values.Length == 1)
            return values[0];

        DataManager data = Singleton<DataManager>.Access;
        return values[data != null ? data.CurrentDifficultyLvl : 0];
    }

    private static T Convert<T>(string text)
    {
        text = text.Trim();
        Type type = typeof(T);
        if (type == typeof(string))
            return (T)(object)text;
        if (type.IsEnum)
            return (T)Enum.Parse(type, text);
        if (type == typeof(bool))
            return (T)(object)bool.Parse(text);
        return (T)System.Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
    }

    private static List<T> ConvertList<T>(string text, char separator)
    {
        return text.Split(separator).Select(Convert<T>).ToList();
    }

    public static bool KeyExist(string key)
    {
        Load();
        return _table.ContainsKey(key);
    }

    public static T Value<T>(string key)
    {
        return Convert<T>(Text(key));
    }

    public static T Value<T>(BalancingKey key)
    {
        return Value<T>(key.ToString());
    }

    public static List<T> Values<T>(string key)
    {
        return ConvertList<T>(Text(key), ListSeparator);
    }

    public static List<T> Values<T>(BalancingKey key)
    {
        return Values<T>(key.ToString());
    }

    /// <summary>
    /// A pair stored as "first~second".
    /// </summary>
    public static Tuple<T1, T2> TwoValues<T1, T2>(string key)
    {
        string[] parts = Text(key).Split(ListSeparator);
        return new Tuple<T1, T2>(Convert<T1>(parts[0]), Convert<T2>(parts[1]));
    }

    public static Tuple<T1, T2> TwoValues<T1, T2>(BalancingKey key)
    {
        return TwoValues<T1, T2>(key.ToString());
    }

    /// <summary>
    /// A range stored as "min~max" gives a random integer from min to max inclusive; a single
    /// number gives itself.
    /// </summary>
    public static int RandomInt(string key)
    {
        List<int> range = Values<int>(key);
        return range.Count == 1 ? range[0] : UnityEngine.Random.Range(range[0], range[1] + 1);
    }

    public static int RandomInt(BalancingKey key)
    {
        return RandomInt(key.ToString());
    }

    public T GetValue<T>(string key)
    {
        return Value<T>(key);
    }

    public List<T> GetValues<T>(string key, char separator = ListSeparator)
    {
        return ConvertList<T>(Text(key), separator);
    }

    /// <summary>
    /// Cost of an action: resources in "&lt;key&gt;_COST_RESSOURCE_1", "_2"... and their amounts,
    /// in the same order, in "&lt;key&gt;_COSTS". No resource key means a free action.
    /// </summary>
    public static Dictionary<RESSOURCES, float> GetCost(string key)
    {
        return Amounts(key + "_COST_RESSOURCE_", key + "_COSTS");
    }

    /// <summary>
    /// Resources and amounts of a transformation side: "&lt;key&gt;_RESSOURCE_1", "_2"... and the
    /// amounts, in the same order, in "&lt;key&gt;_QUANTITIES".
    /// </summary>
    public static Dictionary<RESSOURCES, float> GetQuantity(string key)
    {
        return Amounts(key + "_RESSOURCE_", key + "_QUANTITIES");
    }

    private static Dictionary<RESSOURCES, float> Amounts(string ressourcePrefix, string amountsKey)
    {
        Dictionary<RESSOURCES, float> amounts = new Dictionary<RESSOURCES, float>();
        for (int i = 1; KeyExist(ressourcePrefix + i); i++)
        {
            amounts[Value<RESSOURCES>(ressourcePrefix + i)] = Values<float>(amountsKey)[i - 1];
        }
        return amounts;
    }

    /// <summary>
    /// Palette colours are stored as "#RRGGBB" under "COLOR_&lt;name&gt;".
    /// </summary>
    public static string GetColorHex(COLOR color)
    {
        return Text("COLOR_" + color);
    }

    public static Color GetColor(COLOR color)
    {
        return UtilityClass.HexToColor(GetColorHex(color));
    }
}
