// Stand-in for the host platform's bus message.
namespace NovelBase
{
    public class BusMessage
    {
        public string sMessageID;
        public byte[] pData;
        public string sSenderName;
    }
}
