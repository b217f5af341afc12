using System.Collections.Generic;

namespace Lornetro
{
    // One function of a progression (unlock) script that was evaluated, with its arguments, for the caller to explain a lock.
    public class ProgressionFunctionInfo
    {
        public int funcType;
        public List<int> args = new List<int>();
    }
}
