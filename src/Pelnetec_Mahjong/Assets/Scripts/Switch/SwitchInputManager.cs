/// <summary>
/// Declares an empty persistent singleton with no members of its own.
/// </summary>
public class SwitchInputManager : PersistentSingleton<SwitchInputManager> {
}
