/*
 * Marks a controller info as peripheral when its Type is one of four consecutive values starting
 * at 2147483648.
 */
using BelsaZo;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_INFO_Extensions
    {
        public static bool IsPeripheral(this REWASD_CONTROLLER_INFO instance)
        {
            return instance.Type == 2147483648u
                               || instance.Type == 2147483649u
                               || instance.Type == 2147483650u
                               || instance.Type == 2147483651u;
        }

    }
}
