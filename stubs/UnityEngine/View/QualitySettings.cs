// Stand-in for Unity's UnityEngine.QualitySettings: the vertical sync setting, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
