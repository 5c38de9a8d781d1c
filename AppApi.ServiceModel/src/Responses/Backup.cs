/*
 * Backup record identified by user and moment of creation. The constructor stamps DateTime.Now,
 * and BackupId formats both values into one string that Equals and GetHashCode compare.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class Backup
    {
        public string userId { get; set; }
        public DateTime backupDate { get; set; }

        public Backup(string userId)
        {
            this.userId = userId;
            this.backupDate = DateTime.Now;
        }

        public string BackupId()
        {
            // The id is userId, an underscore, then the time as yyyyMMdd_HHmmss, so two backups by
            // one user within the same second compare equal.
            return string.Format("{0}_{1:yyyyMMdd_HHmmss}", userId, this.backupDate);
        }
        public override bool Equals(object obj)
        {
            return ((Backup)obj).BackupId().Equals(this.BackupId());
        }

        public override int GetHashCode()
        {
            return BackupId().GetHashCode();
        }
    }
}
