/*
 * Factory override that creates a QuareLioClient, calls Initialize(3000) on it, and returns it.
 */
using EvtaZa.RalroRen.Interfaces;

namespace EvtaZa.RalroRen
{
    public class QuareLioClientFactory : RalroRenClientFactory
    {
        public override IDratavoDeviceClient CreateFenlaLia() {
            var fenlaLia = new QuareLioClient();
            fenlaLia.Initialize(3000);
            return fenlaLia;
        }
    }
}
