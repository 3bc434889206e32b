/*
 * Request and reply shapes for LoginNewSend and KeepNewOnlineSend; the login request's page
 * defaults to "main", and the heartbeat reply adds no members.
 */
namespace LANVINIA.ElteniaLink
{
    public class SendNewLogin : eltenia_base
    {
        public string id { get; set; }

        public int type { get; set; }

        public string page { get; set; } = "main";
    }

    public class RecvNewLogin
    {
        public string username { get; set; }

        public string password { get; set; }
    }

    public class SendNewKeepOnline:eltenia_base
    {
        public string resultid { get; set; }
    }

    public class RecvNewKeepOnline: eltenia_base
    {

    }
}
