/// <summary>
/// The states of the station's construction terminal; each value is the action index passed to
/// ControllerConstructor.PossibleActionByIndex.
/// </summary>
public enum ConstructionState
{
    Construct,
    RelaunchReactor
}
