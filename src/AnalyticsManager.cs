/*
 * Declares an empty singleton component with no behaviour beyond its Singleton base class.
 */
using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
}
