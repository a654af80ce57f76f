/*
 * Flattens a controller profile record into the profile ids in use: the first four
 * ServiceProfileIds, then SlotManagerProfileId, dropping zeros as empty. For example, ids {5, 0,
 * 7, 0} with slot manager id 9 give [5, 7, 9].
 */
using System.Collections.Generic;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_PROFILE_EX_Extensions
    {
        public static ushort[] GetAllProfileIds(this REWASD_CONTROLLER_PROFILE_EX instance)
        {
            List<ushort> profileIds = new List<ushort>();
            for (int i = 0; i < 4; i++)
            {
                if (instance.ServiceProfileIds[i] != 0)
                    profileIds.Add(instance.ServiceProfileIds[i]);
            }

            if (instance.SlotManagerProfileId != 0)
                profileIds.Add(instance.SlotManagerProfileId);

            return profileIds.ToArray();
        }
    }
}
