/*
 * Collects service requests and runs them one at a time on a BackgroundWorker, reporting progress
 * and state changes through two events. A caller adds visits with AddVisit while idle, then calls
 * TryStartUpload, which resets the counters, raises Starting and runs ExecuteUpload on the worker.
 * ExecuteUpload checks the network and authenticates, then keeps taking the first request still
 * Added or Retrying until none remain, cancelling on connection, authentication or unknown errors.
 * When the worker finishes, however it ends, the queue is emptied.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Linq;
using ServiceStack.ServiceClient.Web;
using SyteNo;

namespace Shared {

	
	///<summary>
	/// UPLOADER - executes queued transfer requests in a background worker
	///
	/// request-protocol:
	///  * request not started					->exec & count	as done
	///  * photo request on mobile connection	->skip & count	as skipped (WiFiPhotos option)
	///  * request with service-error			->verify & retry once, then count as errors
	///  * request with connection/auth-error	->cancel
	/// 
	/// successfully executed request is flagged as done and skipped on next pass
	/// every request holds execution status
	///</summary>

    public class Uploader {
        private OperationState _state = OperationState.Idle;

        /// <summary>
        /// Detaches ExecuteUpload from the worker's DoWork event when the uploader is collected.
        /// </summary>
        ~Uploader() {
            if (worker != null) {
                worker.DoWork -= ExecuteUpload;
            }
        }
    
		/// <summary>
		/// RequestComparer decides both equality and order, so a request equal to a queued one is
		/// not added twice and requests run in the comparer's sorted order.
		/// </summary>
		private SortedDictionary<IServiceRequest, RequestStatus> requests = new SortedDictionary<IServiceRequest, RequestStatus>(new RequestComparer());

		//constructor
		public Uploader() {
			State = OperationState.Idle;
			Progress = new ProgressData ();
            // No handler can be attached inside the constructor, so this only sets
            // Progress.Message.
            ReportProgress("im Leerlauf");

			client = new JsonServiceClient(Constants.WebServiceUrl);
			client.Timeout = TimeSpan.FromSeconds(10);

			// The factory gets the same settings object that TryStartUpload later changes in
			// place; field initializers run before this body, so it is already set here.
			factory = new RequestFactory(client, Constants.db, settings);
			
			worker = new BackgroundWorker();
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += ExecuteUpload;
			worker.RunWorkerCompleted += workerCompleted;
		}

		//flag if running
		public bool isBusy {
			get {
				return worker.IsBusy;
			}
		}

		//progress information
		public ProgressData Progress {
			get;
			private set;
		}

		//operation status
		public OperationState State {
			get {
				return _state;
			}
			private set {
                if (StatusChanged != null) {
                    // Raises StatusChanged only on a real change, except that Idle always raises,
                    // even Idle to Idle; handlers get the old state because _state is updated
                    // afterwards.
                    if ((value != _state) || (value == OperationState.Idle))
                    {
                        StatusEventArgs args = new StatusEventArgs(_state, value);
                        StatusChanged(this, args);
                    }
                }

                _state = value;
			}
		}
        
		#region Public Methods

		/// <summary>
		/// Create and add a request for a visit (generates subrequests as needed)
		/// </summary>
		public bool AddVisit(int dbVisitId) {
			// Adding is refused while the worker runs, because ExecuteUpload reads and changes the
			// queue on the worker thread.
			if (isBusy)
				return false;
			
			try {
				IServiceRequest r = factory.CreateVisitRequest (dbVisitId);

				// A request the comparer treats as already queued is dropped, yet the call still
				// returns true.
				if (!requests.ContainsKey (r))
					requests.Add (r, RequestStatus.Added);

				return true;
			} catch (Exception) {
                return false;
			}

		}

		public bool TryStartUpload(UploadSettings settings) {
			if (isBusy)
				return false;

			// Start runs before the empty check, so an empty queue still resets the counters and
			// raises Starting, then Canceled.
			Start ();

			if (requests.Count == 0) {
				Cancel ("Nichts zu übertragen");
				return false;
			}

			//cache settings (used in ExecuteUpload
            this.settings.ConnectionOption = settings.ConnectionOption;
            // Only ConnectionOption is copied into the shared settings, before the worker starts
            // reading it.
            this.worker.RunWorkerAsync();

			return true;
		}
		
		public bool CancelUpload() {
			if (isBusy) {
				// This only requests cancellation; ExecuteUpload checks it before each request, so
				// a request already executing runs to its end.
				worker.CancelAsync ();
				return true;
			}
			return false;
		}
		#endregion

		#region Implementation

		private void ReportProgress(string message) {
			Progress.Message = message;
			// Every event carries the same Progress object, so handlers see later updates through
			// it rather than a snapshot.
			ProgressEventArgs args = new ProgressEventArgs (Progress);

			if (ProgressChanged != null)
				ProgressChanged (this, args);
		}

		/// <summary>
		/// clears the queue when the worker has finished
		/// </summary>
		private void workerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// Runs whether the upload completed, was cancelled or failed, so failed or skipped
			// requests must be added again for a new run.
			requests.Clear ();
		}

		private void Cancel(string message) {
			State = OperationState.Canceled;
			ReportProgress (message);
		}

		/// <summary>
		/// Cancels and returns false when offline, or on mobile when only WiFi is allowed;
		/// WiFiPhotos passes here and is handled per photo in ExecuteUpload.
		/// </summary>
		private bool VerifyConnection() {
			ConnectionType c = Tools.GetConnectionInfo ();

			if (c == ConnectionType.None) {
				Cancel ("Keine Internetverbindung");
                return false;
			}


			if ((c == ConnectionType.Mobile) && (settings.ConnectionOption == UploadSettings.Options.WiFiOnly)){
				Cancel ("nur W-Lan aber keine W-Lan-Verbindung");
				return false;
			}
			
			return true;
		}

		///<summary>
		/// initializes the Transfer
		/// resets counters
		/// lastly sets the flag and posts first message to the progress-observers
		///</summary>
		private void Start() {
			Progress.Reset ();

            State = OperationState.Starting;
			ReportProgress ("Starte Datenübertragung");
		}



		/// <summary>
		/// authenticates with the stored credentials and sets auth
		/// </summary>
		private bool Authenticate() {
			//authenticate

			try {
				// Credentials come from the preference keys userName and password, which read as
				// empty strings when missing; any exception while creating or executing the
				// request becomes the cancel message.
				auth = factory.CreateAuthRequest (Tools.Preferences.ReadKey ("userName"), Tools.Preferences.ReadKey ("password"));
				ReportProgress(string.Format("Melde Benutzer {0} an.", auth.username));
				auth.Execute ();
				ReportProgress("Anmeldung erfolgreich.");
				return true;
			} catch (Exception e) {
				Cancel (e.Message);
                return false;
			}
		}
		
		JsonServiceClient client;
		RequestFactory factory;
        UploadSettings settings = new UploadSettings();
		AuthRequest auth;
		
		//worker
		BackgroundWorker worker;

        private void ExecuteUpload(object sender, DoWorkEventArgs e) {

            ReportProgress("Prüfe Internetverbindung...");
            if (!VerifyConnection())
                return;

            ReportProgress(string.Format("{0}-Verbindung erkannt, meldet an...", Tools.GetConnectionInfo() == ConnectionType.Mobile ? "Mobil" : "W-Lan"));

            if (!Authenticate())
                return;

			//start uploading
			Progress.totalRequests = requests.Count;
			ReportProgress(string.Format("Starte Übertragung, {0} Anfrage(n).", Progress.totalRequests));
			State = OperationState.Running;

			// i is the request number shown in messages; it is decremented on a first service
			// error, so when that request runs again on the next pass it shows the same number.
			int i = 0;

			while (true) {
				i++;
				if (worker.CancellationPending) {
					Cancel("Die Übertragung wurde abgebrochen");
                    return;
				}

				// Succeeded, Skipped and Failed are final states, so the loop ends once nothing is
				// Added or Retrying.
				if (!(requests.ContainsValue (RequestStatus.Added) || requests.ContainsValue (RequestStatus.Retrying)))
                    break;

				// The check above guarantees a match, so First does not throw; sorted order means
				// a Retrying request is picked again before later ones.
				var r = requests.First (x => (x.Value == RequestStatus.Added) || (x.Value == RequestStatus.Retrying)).Key;
				if (r != null) {
					ReportProgress (string.Format ("Verarbeite Anfrage {0} von {1} ({2})", i, Progress.totalRequests, r.TypeText));
					// The network is checked again before every request, so losing it mid-run
					// cancels the upload.
					if (!VerifyConnection())
                        return;


					try {
						// Retrying is kept so that a second service error is recognised as the
						// retry failing.
						if (requests[r] != RequestStatus.Retrying)
							requests[r] = RequestStatus.Executing;

						// With the WiFiPhotos option, photo requests on a mobile connection are
						// marked Skipped and counted, not executed.
						if ((r.Type == RequestType.Photo) && (settings.ConnectionOption == UploadSettings.Options.WiFiPhotos) && (Tools.GetConnectionInfo() == ConnectionType.Mobile)) {
							requests[r] = RequestStatus.Skipped;
							Progress.skippedRequests += 1;
							ReportProgress (string.Format ("Anfrage {0} von {1} übersprungen  ({2})", i, Progress.totalRequests, r.TypeText));
						} else {
							r.Execute ();
							requests[r] = RequestStatus.Succeeded;
							Progress.doneRequests += 1;
							ReportProgress (string.Format ("Anfrage {0} von {1} erledigt  ({2})", i, Progress.totalRequests, r.TypeText));
						}
					} catch (Exception ex) {

						//abort-cases
						if ((ex is ConnectionException) || (ex is AuthenticationException)) {
							// Connection and authentication errors stop the whole run; requests
							// still waiting are dropped when the queue is cleared.
							requests [r] = RequestStatus.Failed;
							Cancel (ex.Message);
                            return;
						}

						//faulty-case
						else if (ex is WebServiceException) {
							if (requests [r] != RequestStatus.Retrying) {
								requests [r] = RequestStatus.Retrying;
								ReportProgress (string.Format ("Überprüfe Anfrage {0} von {1}  ({2})", i, Progress.totalRequests, r.TypeText));
								i--;

								try {
									// If VerifyState returns without throwing, the request stays
									// Retrying and is executed again on the next pass.
									r.VerifyState ();
								} catch (Exception e2) {
									if ((e2 is ConnectionException) || (e2 is AuthenticationException)) {
										requests [r] = RequestStatus.Failed;
										Cancel (e2.Message);
                                        return;
									} else {
										requests [r] = RequestStatus.Failed;
										Progress.failedRequests += 1;
										ReportProgress ("Überprüfung fehlgeschlagen, gebe auf");
									}
								}

							} else {
								// A second service error counts the request as failed, and the
								// loop moves on without cancelling.
								requests [r] = RequestStatus.Failed;
								Progress.failedRequests += 1;
							}
						}

						//unknown case -> cancel
						else {
							// Any other exception cancels the run with its message.
							requests [r] = RequestStatus.Failed;
							Cancel (string.Format ("Es ist ein Fehler aufgetreten: {0}", ex.Message));
                            return;
						}
					}
				}
                
            }

            // Only reached through the break above, once every request has a final state.
            ReportProgress(string.Format("Übertragung abgeschlossen ({0} erfolgreich, {1} übersprungen, {2} fehlgeschlagen", Progress.doneRequests, Progress.skippedRequests, Progress.failedRequests));
            this.State = OperationState.Completed;                     
                
		}

        #endregion

		/// <summary>
		/// Wraps the uploader's live ProgressData rather than a copy.
		/// </summary>
		public class ProgressEventArgs : EventArgs {
			internal ProgressEventArgs(ProgressData status) {
				Progress = status;
			}

			public ProgressData Progress {
				get;
				private set;
			}
            
            public override string ToString() {
				return string.Format ("[ProgressEventArgs: Progress={0}]", Progress);
			}
		}

		/// <summary>
		/// Carries both states because the State setter raises the event before storing the new
		/// one.
		/// </summary>
		public class StatusEventArgs : EventArgs {
			internal StatusEventArgs(OperationState oldState, OperationState newState) {
				OldState = oldState;
				NewState = newState;
			}

			public OperationState OldState {
				get;
				private set;
			}

			public OperationState NewState {
				get;
				private set;
			}

			public override string ToString() {
				return "Status Changed from " + Enum.GetName(typeof(OperationState), OldState) + " to " + Enum.GetName(typeof(OperationState), NewState);
			}
		}

		#region observer interface
		public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
		public delegate void StatusEventHandler(object sender, StatusEventArgs args);

		/// <summary>
		/// Handlers run on whichever thread raises them: the caller's thread for Starting and the
		/// worker's thread during a run.
		/// </summary>
		public event ProgressEventHandler ProgressChanged;
		public event StatusEventHandler StatusChanged;
		#endregion

	}
}
