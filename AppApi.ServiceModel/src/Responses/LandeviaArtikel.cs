/*
 * Row of the article list query, with three string fields and an int and no behaviour.
 */
namespace AppApi.ServiceModel.Responses
{
    public class LandeviaArtikel
    {
        public string frageID { get; set; }
        public string ean { get; set; }
        public int kartoninhalt { get; set; }
        public string artikelbezeichnung { get; set; }
    }
}
