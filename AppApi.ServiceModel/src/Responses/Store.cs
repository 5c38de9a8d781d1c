/*
 * Store record with an id, a name and address parts, all strings. It has no equality overrides, so
 * it compares by reference.
 */
namespace AppApi.ServiceModel.Responses
{
    public class Store
    {
        public string storeId { get; set; }
        public string storeName { get; set; }
        public string address { get; set; }
        public string zipCode { get; set; }
        public string city { get; set; }

        public Store()
        {

        }
    }
}
