/*
 * Settings returned by GetSettings: a maintenance switch with its message, plus the HelpUrl and
 * BackupMailaddress strings.
 */
namespace AppApi.ServiceModel.Responses
{
    public class Settings
    {
        public bool MaintenanceMode { get; set; }
        public string MaintenanceMessage { get; set; }
        public string HelpUrl { get; set; }
        public string BackupMailaddress { get; set; }
    }
}
