/// <summary>
/// Severity levels numbered from 0 upward, from a plain log through to an exception.
/// </summary>
public enum LogSeverity {
    Log = 0,
    LogDebug = 1,
    LogInfo = 2,
    LogWarning = 3,
    LogAssert = 4,
    LogError = 5,
    LogException = 6,
}
