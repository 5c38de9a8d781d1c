/*
 * Plain data record with two int ids, four string fields and three Boolean flags. It has no
 * behaviour and compares by reference.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class AppMessage
    {
        public int nachrichtenID { get; set; }
        public int benutzerID { get; set; }
        public string absender { get; set; }
        public string empfaenger { get; set; }
        public string betreff { get; set; }
        public string nachricht { get; set; }
        public Boolean gesendet { get; set; }
        public Boolean gelesen { get; set; }
        public Boolean geloescht { get; set; }
    }
}
