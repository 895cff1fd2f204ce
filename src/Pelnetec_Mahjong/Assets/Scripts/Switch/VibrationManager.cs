/// <summary>
/// Declares five empty classes, one of them a persistent singleton, none with behaviour.
/// </summary>
public class VibrationData
{}

public class VibrationDevices
{}

public class VibrationJob
{}

public class VibrationManager : PersistentSingleton<VibrationManager>
{}

public class VibrationUpdateThread
{}
