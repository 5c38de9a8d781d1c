/*
 * Holds the counters and latest message for one upload run and derives the fraction of finished
 * requests from them.
 */
namespace Shared {
    /// <summary>
    /// progress counters of an upload
    /// </summary>
    public class ProgressData {
        public string Message { get; set; }

        public int totalRequests { get; set; }
        public int doneRequests { get; set; }
        public int failedRequests { get; set; }
        public int skippedRequests { get; set; }

        /// <summary>
        /// Counts failed and skipped requests as finished along with done ones and returns a
        /// fraction rather than a percentage; e.g. 3 done, 1 failed and 1 skipped of 10 gives 0.5,
        /// and a total of 0 returns 0 instead of dividing by zero.
        /// </summary>
        public float PercentDone {
            get {
                if (totalRequests != 0)
                    return (float)(doneRequests + failedRequests + skippedRequests) / totalRequests;
                return 0f;
            }
        }

        /// <summary>
        /// Message is left as it is; only the counters go back to zero.
        /// </summary>
        public void Reset() {
            totalRequests = 0;
            doneRequests = 0;
            failedRequests = 0;
            skippedRequests = 0;
        }

        public override string ToString() {
            return string.Format("[UploadStatus: total={0}, done={1}, failed={2} skipped={3}]", totalRequests, doneRequests, failedRequests, skippedRequests);
        }
    }
}
