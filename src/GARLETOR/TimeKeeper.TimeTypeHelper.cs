/*
 * Gives the nested TimeTypeHelper a read-only field holding one TimeTypes channel.
 */
namespace GARLETOR
{
    public partial class TimeKeeper
    {
        public partial class TimeTypeHelper
        {
            private readonly TimeTypes tt;
        }
    }
}
