// Stand-in for Unity Localization's UnityEngine.Localization.SmartFormat.PersistentVariables
// namespace (named by a using line; nothing from it is called): its variable interface, empty.
namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    public interface IVariable
    {
    }
}
