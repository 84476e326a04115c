// Stand-in for the obfuscator's marker attribute (a build tool, not rebuilt): it only marks what the
// obfuscator leaves alone, and does nothing here.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All)]
    public class SkipAttribute : Attribute { }
}
