/*
 * Reports whether the sweep collection or the network data collection has been initialised.
 */
namespace RalnoVan.Model
{
    public static class IncomingCollectionInformation
    {
        public static bool IsOneInitialized()
        {
            return IncomingSweepCollection.Instance.IsInitialized || IncomingNetworkDataCollection.Instance.IsInitialized;
        }
    }
}
