/*
 * Holds the base URI, product id and client name that UriBuilder puts into its request URIs;
 * values are stored unchecked and cannot change after construction.
 */
namespace LanvaVan.Documents.AdapterDmsStarke
{
    public class UriSetup
    {
        private const string _DEFAULT_BASE_URI = "";


        public UriSetup(string baseUri, string productId, string clientName)
        {
            this.BaseUri = baseUri;
            this.ProductId = productId;
            this.ClientName = clientName;
        }
        public string BaseUri { get; }
        public string ProductId { get; }
        public string ClientName { get; }
    }
}
