/*
 * Sends this machine's processor id to the server: CheckUserCpuID reads it through WMI, wraps it
 * in a SendCpuID, packs it with create_pack, posts it via eltenia_manager.Send and returns the
 * RecvCpuID reply as is. GetCpuID gives null when no processor is listed or anything fails.
 */
using Newtonsoft.Json;
using System.Management;

namespace LANVINIA.ElteniaLink
{
    public static class Static
    {
        public static RecvCpuID CheckUserCpuID()
        {
            SendCpuID s = new SendCpuID(GetCpuID());
            var turl = "http://zbzs.shopassist.example/home/Newapi/softdata";
            
            string listData = JsonConvert.SerializeObject(s);

            var eltenia_pack = new eltenia_pack<SendCpuID>();
            eltenia_pack.create_pack(s);
            var vv = eltenia_manager.Send<SendCpuID, RecvCpuID>(turl, eltenia_pack);
            
            return vv;
        }

        private static string GetCpuID()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // Only the first processor instance is used; a missing ProcessorId value
                    // throws and ends as null.
                    return mo.Properties["ProcessorId"].Value.ToString();
                }

                return null;

            }
            catch
            {
                return null;
            }
        }
    }
}
