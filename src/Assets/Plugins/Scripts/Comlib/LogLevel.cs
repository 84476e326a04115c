/*
 * Log levels as bit flags; each is a distinct power of two, so levels combine, e.g. Warning|Error
 * is 12.
 */
using System;

namespace Assets.Plugins.Scripts.Comlib {
    [Flags]
    public enum LogLevel {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Except = 16,
    }
}
