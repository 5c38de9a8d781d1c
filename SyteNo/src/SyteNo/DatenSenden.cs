/*
 * Uploads visit data, answers, signatures and photos stored in the local SQLite database to a web
 * service, and can also zip the whole photo folder in batches for a bulk upload. Each button opens
 * a confirmation alert that is prepared on a pool thread after an internet check. Confirming
 * starts sendVisitData, sendPhotos or sendAllPhotos. The first two run sendData once per data type
 * in a fixed order and then tryFinalizeVisits, which closes visits on the server once all their
 * tasks are sent. Static message fields collect errors and "nothing to send" notices across these
 * passes, and showAlert reports and resets them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AppApi.ServiceModel.Requests;
using AppApi.ServiceModel.Responses;
using SyteNo.Classfiles.SQLite;
using ServiceStack.ServiceClient.Web;
using Shared;
using SQLite;
using Environment = System.Environment;

namespace SyteNo
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled by the activity itself, so a
    /// rotation does not recreate it. Fields such as progDialog, client and the running background
    /// sends therefore survive while the screen turns.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DatenSenden : Activity
    {
        Button btn_send_visitData;
        Button btn_send_photos;
        Button btn_send_all_photos;
        Button btn_send_photos_independently;
        ImageButton headerBackArrow_sendData;
        SQLiteConnection db;
        /// <summary>
        /// Number of photos that were skipped because their visit may only be sent over WiFi and
        /// the device was not on WiFi. The "photos" pass of sendData adds to it, sendPhotos reads
        /// it to pick the error dialog, and showAlert resets it to 0 once it has been reported.
        /// Being static, it is shared by every instance of this activity.
        /// </summary>
        private static int photoErrorCountWifi = 0;
        /// <summary>
        /// Collects one line per failed item from sendData and tryFinalizeVisits. A send pass never
        /// clears it, so errors from consecutive passes are joined together. It is emptied only
        /// when the user taps Okay in the error dialog or in the error report.
        /// </summary>
        private static string errorMessage = "";
        /// <summary>
        /// Set by sendData when the "visits" pass finds nothing to send. While it is not empty,
        /// showAlert shows it in place of the success text and clears it on Okay. noPhotosMessage
        /// below works the same way for the "photos" pass.
        /// </summary>
        private static string noVisitsMessage = "";
        private static string noPhotosMessage = "";
        /// <summary>
        /// One wake lock per activity instance. It is acquired around each long upload and released
        /// when that upload ends, including in sendAllPhotos, sendData and tryFinalizeVisits.
        /// </summary>
        PowerManager.WakeLock _wakeLock = null;

        /// <summary>
        /// Service client used for photo uploads. sendData creates and authenticates it on the
        /// first photo that needs a server call, then reuses it for the rest of the activity's
        /// life.
        /// </summary>
        JsonServiceClient client;
        /// <summary>
        /// Holds the "checking internet connection" dialog created by whichever open...Alert method
        /// ran last. The alert buttons dismiss it again.
        /// </summary>
        ProgressDialog progDialog;
        /// <summary>
        /// True only while sendPhotos(true) runs its "photos" pass. It makes sendData select photos
        /// of visits that are not yet final and skip the per-visit WiFi requirement.
        /// </summary>
        bool sendPhotosIndependently = false;
        /// <summary>
        /// Default shared preferences. They are loaded lazily the first time credentials or the
        /// delete-after-sending option are needed.
        /// </summary>
        ISharedPreferences prefs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // With Full and AcquireCausesWakeup, the lock keeps the screen on at full brightness
            // and turns it on when acquired. It is only created here; the send methods acquire it.
            PowerManager pm = (PowerManager)GetSystemService(PowerService);
            _wakeLock = pm.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.AcquireCausesWakeup, "Lanvidor");

            SetContentView(Resource.Layout.DatenSenden);

            headerBackArrow_sendData = (ImageButton)FindViewById(Resource.Id.headerBackArrow_sendData);
            headerBackArrow_sendData.Click += (a, b) =>
            {
                goBack();
            };

            btn_send_visitData = FindViewById<Button>(Resource.Id.btn_send_visitData);
            btn_send_photos = FindViewById<Button>(Resource.Id.btn_send_photos);
            btn_send_all_photos = FindViewById<Button>(Resource.Id.btn_send_all_photos);
            btn_send_photos_independently = FindViewById<Button>(Resource.Id.btn_send_photos_independently);

            btn_send_visitData.LayoutParameters = Functions.getNewLayoutParams(btn_send_visitData, 0.9, "width");
            btn_send_photos.LayoutParameters = Functions.getNewLayoutParams(btn_send_photos, 0.9, "width");
            btn_send_all_photos.LayoutParameters = Functions.getNewLayoutParams(btn_send_all_photos, 0.9, "width");
            btn_send_photos_independently.LayoutParameters = Functions.getNewLayoutParams(btn_send_all_photos, 0.9, "width");

            // Every button only opens a confirmation alert. Nothing is sent until the user
            // confirms there.
            btn_send_visitData.Click += (a, b) =>
            {
                openSendVisitDataAlert();
            };

            btn_send_photos.Click += (a, b) =>
            {
                openSendPhotosAlert();
            };

            btn_send_all_photos.Click += (a, b) =>
            {
                openSendAllPhotosAlert();
            };

            btn_send_photos_independently.Click += (a, b) =>
            {
                openSendAllPhotosIndependentlyAlert();
            };

        }

        /// <summary>
        /// Back navigation explicitly starts DatenCenter and finishes this activity, so the user
        /// always lands there instead of on whatever is below in the back stack.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            StartActivity(typeof(DatenCenter));
            Finish();
        }

        /// <summary>
        /// Used by the header arrow. It behaves the same as the back key: open DatenCenter, then
        /// close this activity.
        /// </summary>
        private void goBack()
        {
            StartActivity(typeof(DatenCenter));
            Finish();
        }

        /*Alert für das Senden der Besuchsinformationen*/
        private void openSendVisitDataAlert()
        {
            // The builder is created on the UI thread, filled in on a pool thread and then shown
            // through RunOnUiThread.
            var sendVisitDataAlert = new AlertDialog.Builder(this);
            sendVisitDataAlert.SetTitle("Besuchsinformationen senden");

            // The internet check runs on a pool thread so the UI thread is not blocked while it
            // waits. Creating the progress dialog is posted to the UI thread because dialogs must
            // be created there.
            ThreadPool.QueueUserWorkItem((d) =>
            {
                RunOnUiThread(() =>
                {
                    progDialog = ProgressDialog.Show(this, "", "Prüfung der Internetverbindung...", true);
                });


                // When the device is online, the alert offers send and cancel. Click handlers run
                // on the UI thread, so sendVisitData starts there and hands its network work to
                // Task.Run.
                if (Functions.CheckInternetState(this))
                {

                    sendVisitDataAlert.SetMessage("Wollen Sie die Besuchsinformationen jetzt senden?");
                    sendVisitDataAlert.SetNegativeButton("Senden", (s, v) =>
                    {

                        progDialog.Dismiss();
                        sendVisitData();
                    });

                    sendVisitDataAlert.SetPositiveButton("Abbruch", (s, v) =>
                    {
                        progDialog.Dismiss();
                    });
                }
                else
                {

                    // When the device is offline, the alert only gets an Okay button, so no send
                    // can be started from it.
                    progDialog?.Dismiss();

                    sendVisitDataAlert.SetMessage("Momentan ist keine Internetverbindung vorhanden!" + Environment.NewLine +
                                                  "Ein Senden der Besuchsinformationen ist nicht möglich!");

                    sendVisitDataAlert.SetNeutralButton("Okay", (o, e) => { });
                }


                // The alert is shown only after the check has finished and its message and buttons
                // are fixed. The progress dialog is dismissed in the same UI-thread step.
                RunOnUiThread(() =>
                {
                    progDialog.Dismiss();
                    sendVisitDataAlert.Show();
                });
            });
        }

        /*Alert für Senden der Fotos*/
        private void openSendPhotosAlert()
        {
            // Same flow as openSendVisitDataAlert. Confirming calls sendPhotos(false): only photos
            // of final visits are sent, and the per-visit WiFi requirement applies.
            var sendPhotoAlert = new AlertDialog.Builder(this);
            sendPhotoAlert.SetTitle("Fotos senden");

            ThreadPool.QueueUserWorkItem((d) =>
            {
                RunOnUiThread(() =>
                {
                    progDialog = ProgressDialog.Show(this, "", "Prüfung der Internetverbindung...", true);
                });

                if (Functions.CheckInternetState(this))
                {

                    sendPhotoAlert.SetMessage("Wollen Sie die Fotos jetzt senden?");
                    sendPhotoAlert.SetNegativeButton("Senden", (s, v) =>
                    {
                        progDialog.Dismiss();
                        sendPhotos(false);
                    });

                    sendPhotoAlert.SetPositiveButton("Abbruch", (s, v) =>
                    {
                        progDialog.Dismiss();
                    });
                }
                else
                {
                    progDialog?.Dismiss();

                    sendPhotoAlert.SetMessage("Momentan ist keine Internetverbindung vorhanden!" + Environment.NewLine +
                                                  "Ein Senden der Fotos ist nicht möglich!");

                    sendPhotoAlert.SetNeutralButton("Okay", (o, e) => { });
                }

                RunOnUiThread(() =>
                {
                    progDialog.Dismiss();
                    sendPhotoAlert.Show();
                });
            });
        }

        /// <summary>
        /// Same flow as openSendVisitDataAlert. Confirming calls sendAllPhotos, which uploads every
        /// file in the photo folder as zip packages without looking at the database.
        /// </summary>
        private void openSendAllPhotosAlert()
        {
            var sendPhotoAlert = new AlertDialog.Builder(this);
            sendPhotoAlert.SetTitle("Fotos senden");

            ThreadPool.QueueUserWorkItem((d) =>
            {
                RunOnUiThread(() =>
                {
                    progDialog = ProgressDialog.Show(this, "", "Prüfung der Internetverbindung...", true);
                });

                if (Functions.CheckInternetState(this))
                {

                    sendPhotoAlert.SetMessage("Diese Funktion dient nur für den Notfall oder für den Fall, dass Sie von der LANVIDOR GmbH dazu aufgefordert wurden.\n\nWollen Sie jetzt alle Fotos des Fotoordners senden? ");
                    sendPhotoAlert.SetNegativeButton("Senden", (s, v) =>
                    {
                        progDialog.Dismiss();
                        sendAllPhotos();
                    });

                    sendPhotoAlert.SetPositiveButton("Abbruch", (s, v) =>
                    {
                        progDialog.Dismiss();
                    });
                }
                else
                {
                    progDialog?.Dismiss();

                    sendPhotoAlert.SetMessage("Momentan ist keine Internetverbindung vorhanden!" + Environment.NewLine +
                                                  "Ein Senden der Fotos ist nicht möglich!");

                    sendPhotoAlert.SetNeutralButton("Okay", (o, e) => { });
                }

                RunOnUiThread(() =>
                {
                    progDialog.Dismiss();
                    sendPhotoAlert.Show();
                });
            });
        }

        /// <summary>
        /// Same flow as openSendVisitDataAlert. Confirming calls sendPhotos(true): the photo pass
        /// ignores both the WiFi requirement and the isFinal flag, which is why the message warns
        /// that only internet access is checked.
        /// </summary>
        private void openSendAllPhotosIndependentlyAlert()
        {
            var sendPhotoAlert = new AlertDialog.Builder(this);
            sendPhotoAlert.SetTitle("Fotos verbindungsunabhängig senden");

            ThreadPool.QueueUserWorkItem((d) =>
            {
                RunOnUiThread(() =>
                {
                    progDialog = ProgressDialog.Show(this, "", "Prüfung der Internetverbindung...", true);
                });

                if (Functions.CheckInternetState(this))
                {

                    sendPhotoAlert.SetMessage("Diese Funktion prüft lediglich, ob eine Verbindung zum Internet besteht.\n\nHierbei könnten große Datenmengen über ihr mobile Netz gesendet werden.\n\nWollen Sie jetzt die Fotos verbindungsunabhängig senden?");
                    sendPhotoAlert.SetNegativeButton("Senden", (s, v) =>
                    {
                        progDialog.Dismiss();
                        sendPhotos(true);
                    });

                    sendPhotoAlert.SetPositiveButton("Abbruch", (s, v) =>
                    {
                        progDialog.Dismiss();
                    });
                }
                else
                {
                    progDialog?.Dismiss();

                    sendPhotoAlert.SetMessage("Momentan ist keine Internetverbindung vorhanden!" + Environment.NewLine +
                                                  "Ein Senden der Fotos ist nicht möglich!");

                    sendPhotoAlert.SetNeutralButton("Okay", (o, e) => { });
                }

                RunOnUiThread(() =>
                {
                    progDialog.Dismiss();
                    sendPhotoAlert.Show();
                });
            });
        }

        /*Methode zum Senden der Besuchsinformationen*/
        private async void sendVisitData()
        {
            //Besuche, Antworten und Unterschriften senden
            await sendData("visits");
            // The passes are awaited one after another, so they never overlap on the dialog or the
            // wake lock. The "visits" pass goes first and creates server visits for records that
            // have no visitId yet. Each later sendData call runs its own database query, so it
            // reads whatever the earlier passes wrote.
            await sendData("answers");
            await sendData("signs");

            //Besuche prüfen ob eine Finalisierung möglich ist.
            await tryFinalizeVisits();

            // Any text in errorMessage, from this run or from an earlier run that was never
            // dismissed, selects the error dialog.
            if (errorMessage != "")
            {
                showAlert(true);
            }
            else
            {
                showAlert(false);
            }
        }

        /*Methode zum Senden der Fotos*/
        private async void sendPhotos(bool isindependent)
        {
            //Besuche Anlegen
            await sendData("visitsOfPhotos");

            //Fotoeinträge senden
            await sendData("photoRegistries");

            //Fotos senden
            if (isindependent)
            {
                // The flag is set only around the "photos" pass and cleared right after it. The
                // visit and registry passes, and later sends, therefore keep the normal
                // WiFi-checked behaviour.
                sendPhotosIndependently = true;
            }

            await sendData("photos");

            if (sendPhotosIndependently)
            {
                sendPhotosIndependently = false;
            }

            //Besuche prüfen ob eine Finalisierung möglich ist.
            await tryFinalizeVisits();

            // errorMessage is checked first. WiFi-skipped photos alone also lead to the error
            // dialog, and showAlert then shows the WiFi message because photoErrorCountWifi is
            // greater than 0.
            if (errorMessage != "")
            {
                showAlert(true);
            }
            else if (photoErrorCountWifi != 0)
            {
                showAlert(true);
            }
            else
            {
                showAlert(false);
            }
        }

        /*Zippen und Senden aller Fotos im Fotoordner*/
        private void sendAllPhotos()
        {
            AlertDialog.Builder aDB;

            var imagesfolder = Functions.getFileDir();


            // "zipFile" is a staging folder that receives copies of the current batch of photos.
            // "zipFileSending" holds the single archive built from that folder before it is
            // uploaded.
            var zipFileFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "zipFile");
            var zipFileFolderSending = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "zipFileSending");

            var zipFile = zipFileFolderSending + "/sending.zip";
            var packageCounter = 0;

            // Both folders are created on demand. ZipFile.CreateFromDirectory needs the source
            // folder to exist, and the archive's target folder must exist as well.
            if (!Directory.Exists(zipFileFolder))
            {
                Directory.CreateDirectory(zipFileFolder);
            }

            if (!Directory.Exists(zipFileFolderSending))
            {
                Directory.CreateDirectory(zipFileFolderSending);
            }

            var dir = new DirectoryInfo(imagesfolder);
            var zipFileDir = new DirectoryInfo(zipFileFolder);

            // The file list is read once, before the upload starts. Photos that arrive in the
            // folder during the upload are not part of this run.
            var allPhotosInFolder = dir.GetFiles();

            if (allPhotosInFolder.Count() != 0)
            {
                WebClient wC = new WebClient();

                // The archives go to the "resendedPhotos" endpoint under the service URL.
                // WebClient.UploadFile sends each archive as a multipart POST with the Basic
                // authorization header set below.
                var webUrl = string.Format("{0}/{1}", Constants.WebServiceUrl, "resendedPhotos");

                if (prefs == null)
                {
                    prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                }

                var userName = prefs.GetString("userName", "");
                var password = prefs.GetString("password", "");

                // Basic authentication is the Base64 text of the ASCII string "userName:password"
                // taken from the preferences. For example, user "u" with password "p" gives "u:p",
                // which encodes to "dTpw".
                var auth = Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" +password));

                wC.Headers[System.Net.HttpRequestHeader.Authorization] = string.Format("Basic {0}", auth);

                var counter = 0;

                // The dialog is created on the UI thread, because this method runs from an alert
                // click. The copy, zip and upload loop runs on a pool thread and posts its message
                // updates back.
                ProgressDialog dialog = ProgressDialog.Show(this, "", "Ladevorgang... Bitte warten!", true);
                dialog.Show();

                // Acquired before the background work starts. The finally block releases it
                // whether all packages are sent or an exception stops the run.
                _wakeLock.Acquire();

                ThreadPool.QueueUserWorkItem((d) =>
                {

                    try
                    {
                        // Photos are sent in packages of ten. With 25 files, files 1–10 are staged
                        // and counter reaches 10. File 11 triggers package 1 (files 1–10) and
                        // becomes the first file staged for the next batch. File 21 triggers
                        // package 2 (files 11–20). After the loop, files 21–25 go out as package
                        // 3.
                        foreach (var file in allPhotosInFolder)
                        {
                            // The check happens before the current file is copied, so a package
                            // always holds the ten files staged before it. The current file then
                            // starts the next batch.
                            if (counter == 10)
                            {
                                // The previous archive is removed first, because
                                // ZipFile.CreateFromDirectory throws if the target file already
                                // exists.
                                if (File.Exists(zipFile))
                                {
                                    File.Delete(zipFile);
                                }

                                ZipFile.CreateFromDirectory(zipFileFolder, zipFile);

                                RunOnUiThread(() =>
                                {
                                    dialog.SetMessage("Paket " + ++packageCounter + " wird gesendet...");
                                });

                                // UploadFile blocks until the server answers. If it throws,
                                // control jumps to the catch below, and none of the remaining
                                // packages are sent.
                                wC.UploadFile(webUrl, "POST", zipFile);

                                // The staging folder is emptied so the next archive contains only
                                // the next batch.
                                foreach (var cFile in zipFileDir.GetFiles())
                                {
                                    if (File.Exists(cFile.FullName))
                                    {
                                        File.Delete(cFile.FullName);
                                    }
                                }

                                DirectoryInfo zippedSendingFiles = new DirectoryInfo(zipFileFolderSending);
                                FileInfo[] zippedFiles = zippedSendingFiles.GetFiles();

                                // At this point the sending folder holds only the archive just
                                // uploaded, so its first entry is sending.zip.
                                File.Delete(zippedFiles[0].FullName);

                                if (File.Exists(file.FullName))
                                {
                                    // The file that triggered the package is copied into the now
                                    // empty staging folder. counter is set to 0 here and raised to
                                    // 1 below, which matches the single staged file.
                                    File.Copy(file.FullName, zipFileFolder + "/" + file.Name, true);
                                }

                                counter = 0;
                            }
                            else
                            {
                                if (File.Exists(file.FullName))
                                {
                                    File.Copy(file.FullName, zipFileFolder + "/" + file.Name, true);
                                }
                            }

                            // counter equals the number of files currently staged. It rises from 1
                            // to 10 between packages.
                            counter++;
                        }

                        if (counter != 0 || counter != 10)
                        {
                            if (File.Exists(zipFile))
                            {
                                File.Delete(zipFile);
                            }

                            // After the loop, the files still staged (files 21–25 in the example
                            // above) are zipped and sent as the last package. Both folders are
                            // then emptied the same way as inside the loop.
                            ZipFile.CreateFromDirectory(zipFileFolder, zipFile);

                            RunOnUiThread(() =>
                            {
                                dialog.SetMessage("Paket " + ++packageCounter + " wird gesendet...");
                            });

                            wC.UploadFile(webUrl, "POST", zipFile);

                            foreach (var cFile in zipFileDir.GetFiles())
                            {
                                if (File.Exists(cFile.FullName))
                                {
                                    File.Delete(cFile.FullName);
                                }
                            }

                            DirectoryInfo zippedSendingFiles = new DirectoryInfo(zipFileFolderSending);
                            FileInfo[] zippedFiles = zippedSendingFiles.GetFiles();

                            File.Delete(zippedFiles[0].FullName);
                            counter = 0;
                        }
                        else
                        {
                            packageCounter = 0;
                        }

                        RunOnUiThread(() =>
                        {
                            dialog.Dismiss();
                        });

                        // The success alert is built on the pool thread but shown through
                        // RunOnUiThread, together with dismissing the progress dialog.
                        aDB = new AlertDialog.Builder(this);
                        aDB.SetTitle("Senden aller Fotos");
                        aDB.SetMessage("Die Fotos des Fotoordners wurden gesendet.");
                        aDB.SetNeutralButton("Okay", (a, b) => { });

                        RunOnUiThread(() =>
                        {
                            dialog.Dismiss();
                            aDB.Show();
                        });
                    }

                    catch (Exception exce)
                    {
                        // Any exception, whether from copying, zipping or uploading, ends the
                        // whole run. The dialog shows the exception's message as the internal
                        // error text.
                        aDB = new AlertDialog.Builder(this);
                        aDB.SetTitle("Fehler beim Sendevorgang");
                        aDB.SetMessage("Beim Senden der Fotos ist ein Fehler aufgetreten!" + Environment.NewLine
                            + "interner Fehler: " + exce.Message);

                        aDB.SetNeutralButton("Okay", (a, b) => { });
                        RunOnUiThread(() =>
                        {
                            dialog.Dismiss();
                            aDB.Show();
                        });
                    }
                    finally
                    {
                        _wakeLock.Release();
                    }
                });
            }
            else
            {
                // Empty photo folder: nothing is staged or uploaded, the wake lock is never
                // acquired, and only an information alert is shown.
                aDB = new AlertDialog.Builder(this);
                aDB.SetTitle("Senden aller Fotos");
                aDB.SetMessage("Der Fotoordner ist leer.");

                aDB.SetNeutralButton("Okay", (a, b) => { });
                RunOnUiThread(() =>
                    {
                        aDB.Show();
                    });
            }
        }

        /*Informationsvermittlung*/
        private void showAlert(bool errorOrNot)
        {
            // Builds the closing dialog for sendVisitData and sendPhotos from the static message
            // fields. It is shown through RunOnUiThread because callers may be on any thread.
            var aDB = new AlertDialog.Builder(this);

            if (errorOrNot)
            {
                // The WiFi message takes precedence over collected errors. Only
                // photoErrorCountWifi is reset here, so any text in errorMessage stays and appears
                // in a later report. For example, with 4 skipped photos the message reports that 4
                // photos need WiFi.
                if (photoErrorCountWifi > 0)
                {
                    aDB.SetTitle("Fehlermeldung");
                    aDB.SetMessage("Bei dem Sendevorgang der Fotos ist ein/sind Fehler aufgetreten!" + Environment.NewLine + photoErrorCountWifi + " Fotos konnten nicht gesendet werden, da diese nur via W-LAN Verbindung gesendet werden können.");
                    aDB.SetNeutralButton("Okay", (a, b) => { });
                    photoErrorCountWifi = 0;
                }
                else
                {
                    aDB.SetTitle("Fehlermeldung");
                    aDB.SetMessage("Bei dem Sendevorgang der Besuche ist ein/sind Fehler aufgetreten!" + Environment.NewLine +
                                   "Wollen Sie den Fehlerbericht öffnen?");

                    // Okay clears the collected errors. "Fehlerbericht öffnen" instead shows the
                    // full accumulated text through openErrorPage, which clears it when that
                    // report is closed.
                    aDB.SetNeutralButton("Okay", (a, b) => { errorMessage = ""; });
                    aDB.SetPositiveButton("Fehlerbericht öffnen", (b, c) =>
                    {
                        openErrorPage();
                    });
                }
            }
            else
            {
                // Success path: the "no visits" notice takes precedence over the "no photos"
                // notice, and the generic success text is used only when neither is set. Okay
                // clears both notices so they do not carry over into the next send.
                if (noVisitsMessage != "")
                {
                    aDB.SetMessage(noVisitsMessage);
                }
                else if (noPhotosMessage != "")
                {
                    aDB.SetMessage(noPhotosMessage);
                }
                else
                {
                    aDB.SetMessage("Die Besuche oder Fotos wurden erfolgreich gesendet.");
                }

                aDB.SetTitle("Sendevorgang");
                aDB.SetNeutralButton("Okay", (a, b) =>
                {
                    if (noVisitsMessage != "")
                    {
                        noVisitsMessage = "";
                    }
                    if (noPhotosMessage != "")
                    {
                        noPhotosMessage = "";
                    }
                });
            }

            RunOnUiThread(() =>
            {
                aDB.Show();
            });
        }

        /*Fehlerreport laden*/
        private void openErrorPage()
        {
            // Shows the entire accumulated errorMessage, one line per failed item, as written by
            // sendData and tryFinalizeVisits. Okay empties it, so the next run starts with a clean
            // report.
            var aDB = new AlertDialog.Builder(this);

            aDB.SetTitle("Fehlerbericht");
            aDB.SetMessage(errorMessage);

            aDB.SetNeutralButton("Okay", (a, b) =>
            {
                if (errorMessage != "")
                {
                    errorMessage = "";
                }
            });

            RunOnUiThread(() =>
            {
                aDB.Show();
            });
        }

        /*Methode für den Sendevorgang*/
        private async Task<bool> sendData(string dataType)
        {
            // Handles one upload pass for the given dataType. It selects the visits that need
            // work, shows a progress dialog, then processes each visit on a pool thread while
            // holding the wake lock. Failures of single items go into errorMessage. The method
            // returns true in every case, so callers cannot tell success from failure by the
            // return value.
            AlertDialog.Builder sendAlert = new AlertDialog.Builder(this);
            sendAlert.SetNeutralButton("Okay", (o, e) => { });

            ProgressDialog sendDialog = null;
            var visitNumber = 0;
            var visitsCount = 0;

            List<DBVisit> visitsToSend = new List<DBVisit>();

            // The connection comes from Constants.db the first time it is needed and is kept in
            // the field for later passes.
            if (db == null)
            {
                db = Constants.db;
            }

            // Each query returns only visitId and dbVisitId. GROUP BY collapses the join, so a
            // visit with three unsent tasks appears once, not three times. Every query except the
            // independent photo query also requires isFinal = 1.
            switch (dataType)
            {
                case "visits":
                    // "visits" selects final visits that have at least one unsent question or sign
                    // task. Those are the visits whose answers and signatures the next passes will
                    // send.
                    visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBVisitTasks AS dbVTs ON v.dbVisitId = dbVTs.dbVisitId WHERE v.isFinal = 1 AND ((dbVTs.taskType = 'question' OR dbVTs.taskType = 'sign') AND dbVTs.sentDate IS NULL) GROUP BY v.visitId, v.dbVisitId");

                    sendDialog = ProgressDialog.Show(this, "", "Die Besuche werden gesendet...", true);
                    sendAlert.SetTitle("Besuche senden");
                    break;

                case "answers":
                    visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBVisitTasks AS dbVTs ON v.dbVisitId = dbVTs.dbVisitId WHERE v.isFinal = 1 AND dbVTs.taskType = 'question' AND dbVTs.sentDate IS NULL GROUP BY v.dbVisitId, v.visitId");

                    sendDialog = ProgressDialog.Show(this, "", "Die Antworten werden gesendet...", true);
                    sendAlert.SetTitle("Antworten senden");
                    break;

                case "signs":
                    visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBVisitTasks AS dbVTs ON v.dbVisitId = dbVTs.dbVisitId WHERE v.isFinal = 1 AND dbVTs.taskType = 'sign' AND dbVTs.sentDate IS NULL GROUP BY v.visitId, v.dbVisitId");

                    sendDialog = ProgressDialog.Show(this, "", "Die Unterschriften werden gesendet...", true);
                    sendAlert.SetTitle("Unterschriften senden");
                    break;

                case "visitsOfPhotos":
                    // "visitsOfPhotos" and "photoRegistries" select the same visits: final visits
                    // with an unsent photo task. The first creates missing server visits, the
                    // second sends the task registrations, and sendPhotos runs them in that order.
                    visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBVisitTasks AS dbVTs ON v.dbVisitId = dbVTs.dbVisitId WHERE v.isFinal = 1 AND (dbVTs.taskType = 'photo' AND dbVTs.sentDate IS NULL) GROUP BY v.visitId, v.dbVisitId");

                    sendDialog = ProgressDialog.Show(this, "", "Die Besuche werden gesendet...", true);
                    sendAlert.SetTitle("Besuche für Fotos senden");
                    break;

                case "photoRegistries":
                    visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBVisitTasks AS dbVTs ON v.dbVisitId = dbVTs.dbVisitId WHERE v.isFinal = 1 AND dbVTs.taskType = 'photo' AND dbVTs.sentDate IS NULL GROUP BY v.visitId, v.dbVisitId");

                    sendDialog = ProgressDialog.Show(this, "", "Die Photoeintragungen werden gesendet...", true);
                    sendAlert.SetTitle("Fotoeintragungen senden");

                    break;

                case "photos":

                    // Photos are selected through DBPhotoDescription rows that have no
                    // photoSentDate. In independent mode the isFinal condition is dropped, so
                    // photos of visits that are still open are sent as well.
                    if (sendPhotosIndependently)
                    {
                        visitsToSend = db.Query<DBVisit>(
                        "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBPhotoDescription AS dbPD ON v.dbVisitId = dbPD.dbVisitId WHERE dbPD.photoSentDate IS NULL GROUP BY v.visitId, v.dbVisitId");
                    } else
                    {
                        visitsToSend = db.Query<DBVisit>(
                      "SELECT v.visitId, v.dbVisitId FROM DBVisit AS v INNER JOIN DBPhotoDescription AS dbPD ON v.dbVisitId = dbPD.dbVisitId WHERE v.isFinal = 1 AND dbPD.photoSentDate IS NULL GROUP BY v.visitId, v.dbVisitId");
                    }

                    sendDialog = ProgressDialog.Show(this, "", "Die Fotos werden gesendet...", true);
                    sendAlert.SetTitle("Fotos senden");
                    break;
            }
            // visitsToSendCount and visitsToSendDialogCount feed the per-photo progress text
            // "visit X of Y". visitNumber and visitsCount feed the per-visit text.
            int visitsToSendCount = visitsToSend.Count();
            int visitsToSendDialogCount = 1;
            RunOnUiThread(() =>
            {
                sendDialog.Show();
            });

            // Acquired on the calling thread before the background work starts. It is released
            // after the await, once Task.Run has finished, whatever the outcome.
            _wakeLock.Acquire();


            // Task.Run moves the database and network loop off the UI thread. Progress messages
            // are posted back with RunOnUiThread, and the await resumes here once the loop is
            // done.
            var done = await Task.Run(() =>
            {
                if (visitsToSend.Count != 0)
                {
                    try
                    {
                        if (visitsToSend.Count != 0)
                        {
                            visitNumber = 0;
                            visitsCount = visitsToSend.Count;
                        }

                        // Each single upload has its own try/catch that appends to errorMessage,
                        // so one failing item does not stop the others. Only exceptions outside
                        // those inner blocks reach the outer catch, and that ends the whole pass.
                        foreach (DBVisit visit in visitsToSend)
                        {
                            switch (dataType)
                            {
                                case "visits":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Besuch {0} von {1} wird angelegt...", ++visitNumber, visitsCount));
                                    });

                                    // A server visit is created only when the local record has no
                                    // visitId yet. Visits that already have one still advance the
                                    // progress counter, but nothing is sent for them.
                                    if (visit.visitId == null || visit.visitId == "")
                                    {
                                        try
                                        {
                                            LanvidorUpdateService.AddNewVisitPlattform(visit.dbVisitId);
                                        }
                                        catch (Exception e)
                                        {
                                            errorMessage = errorMessage + "Fehler beim Anlegen des Besuchses (dbVisitId: " + visit.dbVisitId + "): " + e.Message + Environment.NewLine;
                                        }
                                    }

                                    break;

                                case "answers":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Die Antwort(en) zu Besuch {0} von {1} wird/werden gesendet...", ++visitNumber, visitsCount));
                                    });

                                    // Every unsent question task of the visit is sent separately.
                                    // A failure is recorded with dbVisitId and taskId, and the
                                    // loop moves on to the next task.
                                    var qTasks = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ? AND taskType = 'question' AND sentDate IS NULL", visit.dbVisitId).ToList();

                                    if (qTasks != null && qTasks.Count > 0)
                                    {
                                        foreach (DBVisitTasks qTask in qTasks)
                                        {
                                            try
                                            {
                                                LanvidorUpdateService.AddNewQuestionTask(qTask.taskId, visit.dbVisitId.ToString(), visit.visitId, visit.jobId);
                                            }
                                            catch (Exception e)
                                            {
                                                errorMessage = errorMessage + "Fehler beim Senden der Antwort(en) (dbVisitId: " + visit.dbVisitId + ", taskId: " + qTask.taskId + "): " + e.Message + Environment.NewLine;
                                            }
                                        }
                                    }

                                    break;

                                case "signs":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Die Unterschrift(en) zu Besuch {0} von {1} wird/werden gesendet...", ++visitNumber, visitsCount));
                                    });

                                    // Same pattern as the answers case, for sign tasks that have
                                    // not been sent yet.
                                    var signTasks = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ? AND taskType = 'sign' AND sentDate IS NULL", visit.dbVisitId).ToList();

                                    if (signTasks != null && signTasks.Count > 0)
                                    {
                                        foreach (DBVisitTasks signTask in signTasks)
                                        {
                                            try
                                            {
                                                LanvidorUpdateService.AddNewSignature(signTask.taskId, visit.dbVisitId.ToString(), visit.visitId, visit.jobId);
                                            }
                                            catch (Exception e)
                                            {
                                                errorMessage = errorMessage + "Fehler beim Senden der Unterschrift(en) (dbVisitId: " + visit.dbVisitId + ", taskId: " + signTask.taskId + "): " + e.Message + Environment.NewLine;
                                            }
                                        }
                                    }

                                    break;

                                case "visitsOfPhotos":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Besuch {0} von {1} wird angelegt...", ++visitNumber, visitsCount));
                                    });

                                    if (visit.visitId == null || visit.visitId == "")
                                    {
                                        try
                                        {
                                            LanvidorUpdateService.AddNewVisitPlattform(visit.dbVisitId);
                                        }
                                        catch (Exception e)
                                        {
                                            errorMessage = errorMessage + "Fehler beim Anlegen des Besuches für die Fotos (dbVisitId: " + visit.dbVisitId + "): " + e.Message + Environment.NewLine;
                                        }
                                    }

                                    break;

                                case "photoRegistries":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Die Fotoeintragung(en) zu Besuch {0} von {1} wird/werden gesendet...", ++visitNumber, visitsCount));
                                    });

                                    // Same pattern again: each unsent photo task of the visit is
                                    // registered on the server. The photo files themselves follow
                                    // in the "photos" pass.
                                    var pTasks = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ? AND taskType = 'photo' AND sentDate IS NULL", visit.dbVisitId).ToList();

                                    if (pTasks != null && pTasks.Count > 0)
                                    {
                                        foreach (DBVisitTasks pTask in pTasks)
                                        {
                                            try
                                            {
                                                LanvidorUpdateService.AddNewPhoto(pTask.taskId, visit.dbVisitId.ToString(), visit.visitId, visit.jobId);
                                            }
                                            catch (Exception e)
                                            {
                                                errorMessage = errorMessage + "Fehler beim Senden der Fotoeintragung(en) (dbVisitId: " + visit.dbVisitId + ", taskId: " + pTask.taskId + "): " + e.Message + Environment.NewLine;
                                            }
                                        }
                                    }

                                    break;

                                case "photos":

                                    RunOnUiThread(() =>
                                    {
                                        sendDialog.SetMessage(string.Format("Die Foto(s) zu Besuch {0} von {1} wird/werden gesendet...", ++visitNumber, visitsCount));
                                    });

                                    // Outside independent mode, a visit flagged as WiFi-only is
                                    // skipped when the current connection is not WiFi. For
                                    // example, a flagged visit with 3 photo descriptions, sent
                                    // over mobile data, adds 3 to photoErrorCountWifi.
                                    if (!sendPhotosIndependently)
                                    {
                                        var wCheck = db.Query<DBWifiCheck>("SELECT * FROM DBWifiCheck WHERE dbVisitId = ?", visit.dbVisitId)
                                            .FirstOrDefault();

                                        if (wCheck.isWifi)
                                        {
                                            if (Shared.Tools.GetConnectionInfo() != Shared.ConnectionType.WiFi)
                                            {
                                                var photosAsList = db.Query<DBPhotoDescription>("SELECT * FROM DBPhotoDescription WHERE dbVisitId = ?", visit.dbVisitId)
                                                    .ToList();

                                                photoErrorCountWifi = photoErrorCountWifi + photosAsList.Count;

                                                // Inside a switch, continue applies to the enclosing
                                                // foreach over visits. The rest of this visit's
                                                // work, and the visitsToSendDialogCount increment
                                                // below, are skipped.
                                                continue;
                                            }
                                        }
                                    }

                                    // All photo tasks of the visit are loaded, including those
                                    // already marked as sent. Photos that already carry a sent
                                    // date are skipped individually further down.
                                    var photoTasks = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ? AND taskType = 'photo'", visit.dbVisitId)
                                        .ToList();

                                    if (photoTasks != null && photoTasks.Count() > 0)
                                    {
                                        foreach (DBVisitTasks photoTask in photoTasks)
                                        {
                                            var photos = db.Query<DBPhotoDescription>("SELECT * FROM DBPhotoDescription WHERE dbVisitId = ? AND taskId = ?", visit.dbVisitId, photoTask.taskId)
                                                .ToList();

                                            if (photos != null && photos.Count > 0)
                                            {
                                                var sentErrorCount = 0;

                                                // The client is created and authenticated once. If
                                                // Authenticate throws, this happens outside the
                                                // inner try blocks and ends the pass through the
                                                // outer catch.
                                                if (client == null)
                                                {
                                                    client = new JsonServiceClient(Constants.WebServiceUrl);

                                                    Authenticate(client);
                                                }

                                                AppApi.ServiceModel.Responses.PhotoTaskResult taskResult;

                                                try
                                                {
                                                    // Asks the server which photos of this task it
                                                    // already holds. If the request fails, the error is
                                                    // recorded and the whole task is skipped, so it is
                                                    // not marked as uploaded either.
                                                    taskResult = client.Get<AppApi.ServiceModel.Responses.PhotoTaskResult>(new AppApi.ServiceModel.Requests.GetPhotoTaskResult { taskId = photoTask.taskId, visitId = visit.visitId });
                                                }
                                                catch (Exception e)
                                                {
                                                    errorMessage = errorMessage + e.Message + Environment.NewLine;
                                                    continue;
                                                }

                                                int fotoCountSum = photos.Count();
                                                int fotoDialogCounter = 0;

                                                foreach (var photoToSend in photos)
                                                {
                                                    RunOnUiThread(() =>
                                                    {
                                                        sendDialog.SetMessage(string.Format("Fotos zu Besuch {0} von {1} werden gesendet..." + Environment.NewLine + "Foto {2} von {3} wird gesendet...", visitsToSendDialogCount, visitsToSendCount, ++fotoDialogCounter, fotoCountSum));
                                                    });

                                                    // The photo was already sent earlier. Its file is
                                                    // deleted only when the preference
                                                    // "deletePhotoAfterSending" is exactly "true".
                                                    // Deletion errors are ignored, and the photo is not
                                                    // uploaded again.
                                                    if (photoToSend.photoSentDate != null)
                                                    {
                                                        if (prefs == null)
                                                        {
                                                            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                                                        }

                                                        if (prefs.GetString("deletePhotoAfterSending", "") == "true")
                                                        {
                                                            try
                                                            {
                                                                if (File.Exists(photoToSend.photoPath))
                                                                {
                                                                    File.Delete(photoToSend.photoPath);
                                                                }

                                                            }
                                                            catch (Exception e) { }
                                                        }

                                                        continue;
                                                    }

                                                    // The photo is matched to the server list by
                                                    // photoGuid. If the server reports it as sent, the
                                                    // local record takes over the server's sent date,
                                                    // and no new upload happens.
                                                    var photoExists = taskResult.photoList.Where(x => x.photoGuid == photoToSend.photoGuid).FirstOrDefault();

                                                    if (photoExists != null && photoExists.PhotoSent())
                                                    {
                                                        photoToSend.photoSentDate = photoExists.photoSentDate;
                                                        db.Update(photoToSend);

                                                        if (prefs == null)
                                                        {
                                                            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                                                        }

                                                        if (prefs.GetString("deletePhotoAfterSending", "") == "true")
                                                        {
                                                            try
                                                            {
                                                                if (File.Exists(photoToSend.photoPath))
                                                                {
                                                                    File.Delete(photoToSend.photoPath);
                                                                }

                                                            }
                                                            catch (Exception e) { }
                                                        }

                                                        continue;
                                                    }

                                                    try
                                                    {
                                                        // The pixel size is read from the file and sorted
                                                        // into long and short side. For example, 3000×4000
                                                        // gives longSidePixels 4000 and shortSidePixels
                                                        // 3000.
                                                        ImageSize imageSize = Shared.Tools.GetImageSize(photoToSend.photoPath);

                                                        AppApi.ServiceModel.Responses.Photo photo = new AppApi.ServiceModel.Responses.Photo();

                                                        photo.photoGuid = photoToSend.photoGuid;
                                                        photo.fileExtension = "jpg";
                                                        photo.categoryId = photoToSend.categoryId;
                                                        photo.longSidePixels = Math.Max(imageSize.Width, imageSize.Height);
                                                        photo.shortSidePixels = Math.Min(imageSize.Width, imageSize.Height);

                                                        var photoFile = new FileInfo(photoToSend.photoPath);

                                                        AppApi.ServiceModel.Requests.AddPhoto photoRequest = new AppApi.ServiceModel.Requests.AddPhoto
                                                        {
                                                            taskId = photoToSend.taskId,
                                                            photoGuid = photoToSend.photoGuid,
                                                            visitId = visit.visitId
                                                        };

                                                        // The file is sent as a multipart upload to the URL
                                                        // the request builds. The sent date from the
                                                        // server's response is saved, and that marks the
                                                        // photo as done for later passes and for finalizing.
                                                        photo = client.PostFileWithRequest<AppApi.ServiceModel.Responses.Photo>(photoRequest.PhotoUploadUrl(), photoFile, photoRequest);

                                                        photoToSend.photoSentDate = photo.photoSentDate;
                                                        db.Update(photoToSend);

                                                        if (prefs == null)
                                                        {
                                                            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                                                        }

                                                        if (prefs.GetString("deletePhotoAfterSending", "") == "true")
                                                        {
                                                            try
                                                            {
                                                                if (File.Exists(photoToSend.photoPath))
                                                                {
                                                                    File.Delete(photoToSend.photoPath);
                                                                }
                                                            }
                                                            catch (Exception e) { continue; }
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // sentErrorCount counts failed uploads for this
                                                        // task. It decides below whether the task itself may
                                                        // be marked as uploaded.
                                                        sentErrorCount++;
                                                        errorMessage = errorMessage + "Fehler beim Senden des Fotos (dbVisitId: " + visit.dbVisitId + ", photoGuid: " + photoToSend.photoGuid + "): " + e.Message + Environment.NewLine;
                                                    }
                                                }

                                                // The task gets isTaskUploaded and a sentDate only
                                                // when none of its photos failed. If even one upload
                                                // fails, the task stays unsent, and
                                                // tryFinalizeVisits will not finish the visit.
                                                if (sentErrorCount == 0)
                                                {
                                                    photoTask.isTaskUploaded = true;
                                                    photoTask.sentDate = DateTime.Now;
                                                    db.Update(photoTask);
                                                }
                                            }
                                        }
                                    }

                                    break;
                            }

                            // Only the photo progress text uses this counter. It moves on after
                            // each visit that was not skipped by the WiFi check.
                            if (dataType == "photos")
                            {
                                visitsToSendDialogCount++;
                            }
                        }
                    }
                    catch (Exception exce)
                    {
                        // The failure alert is built and shown on the UI thread. Its message names
                        // the pass that failed and includes the exception text.
                        RunOnUiThread(() =>
                        {
                            sendDialog.Dismiss();

                            switch (dataType)
                            {
                                case "visits":
                                    sendAlert.SetMessage("Fehler beim Anlegen der Besuche" + Environment.NewLine + 
                                        Environment.NewLine + "interner Fehler: " + exce.Message);
                                    break;

                                case "answers":
                                    sendAlert.SetMessage("Fehler beim Sendevorgang der Antworten" + Environment.NewLine +
                                        Environment.NewLine + "interner Fehler: " + exce.Message);
                                    break;

                                case "signs":
                                    sendAlert.SetMessage("Fehler beim Sendevorgang der Unterschriften" + Environment.NewLine +
                                        Environment.NewLine + "interner Fehler: " + exce.Message);
                                    break;

                                case "photoRegistries":
                                    sendAlert.SetMessage("Fehler beim Sendevorgang der Fotoeintragungen" + Environment.NewLine +
                                        Environment.NewLine + "interner Fehler: " + exce.Message);
                                    break;

                                case "photos":
                                    sendAlert.SetMessage("Fehler beim Sendevorgang der Fotos" + Environment.NewLine +
                                        Environment.NewLine + "interner Fehler: " + exce.Message);
                                    break;
                            }

                            sendAlert.Show();
                        });
                    }

                    sendDialog.Dismiss();
                }
                else
                {
                    // Nothing to send: a notice is stored only for the "visits" and "photos"
                    // passes. showAlert then shows it in place of the success message.
                    if (dataType == "visits")
                    {
                        noVisitsMessage = "Momentan müssen keine Besuche gesendet werden.";
                    }
                    else if (dataType == "photos")
                    {
                        noPhotosMessage = "Momentan müssen keine Fotos gesendet werden.";
                    }
                    sendDialog.Dismiss();
                }

                return true;
            });

            _wakeLock.Release();
            return done;
        }

        /// <summary>
        /// Looks at every local visit that has no finishedDate and finishes it on the server once
        /// all its tasks are sent. It does this on a pool thread, with a progress dialog and the
        /// wake lock, and records failures per visit in errorMessage. It returns true in every
        /// case.
        /// </summary>
        private async Task<bool> tryFinalizeVisits()
        {
            ProgressDialog sendFinalizeVisitsDialog = null;
            var visitsCount = 0;
            var visitCounter = 0;

            List<DBVisit> visitsToFinalize = new List<DBVisit>();
            var allTasksAreUploaded = true;

            List<DBVisitTasks> VisitTasks = new List<DBVisitTasks>();

            // ProgressDialog.Show is called on the calling thread, which is the UI thread when
            // this runs from the send methods. The extra Show through RunOnUiThread is posted
            // after it.
            sendFinalizeVisitsDialog = ProgressDialog.Show(this, "", "Die Besuche werden finalisiert...", true);

            RunOnUiThread(() =>
            {
                sendFinalizeVisitsDialog.Show();
            });

            var done = await Task.Run(() =>
                {
                    if (db == null)
                    {
                        db = Constants.db;
                    }

                    // The candidates are all visits without finishedDate. Unlike sendData, the
                    // isFinal flag is not checked here; instead, the task checks below decide
                    // whether a visit is finished.
                    visitsToFinalize = db.Query<DBVisit>("SELECT * FROM DBVisit WHERE finishedDate IS NULL").ToList();

                    if ((visitsCount = visitsToFinalize.Count()) > 0)
                    {
                        // The wake lock is taken only when there are visits to check. It is
                        // released after the loop, while the branch for no visits does nothing but
                        // dismiss the dialog.
                        _wakeLock.Acquire();

                        foreach (DBVisit visit in visitsToFinalize)
                        {
                            RunOnUiThread(() =>
                            {
                                sendFinalizeVisitsDialog.SetMessage(string.Format("Es wird versucht Besuch {0} von {1} zu finalisieren...", ++visitCounter, visitsCount));
                            });

                            // The flag is reset for every visit, so one visit with unsent tasks
                            // does not block the visits after it.
                            allTasksAreUploaded = true;

                            try
                            {
                                if (db == null)
                                {
                                    db = Constants.db;
                                }

                                VisitTasks = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ?", visit.dbVisitId).ToList();

                                foreach (DBVisitTasks vT in VisitTasks)
                                {
                                    // For sign and question tasks, the first one without a
                                    // sentDate marks the visit as not ready and stops the scan of
                                    // its tasks.
                                    if (vT.taskType == "sign")
                                    {
                                        if (vT.sentDate.HasValue)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            allTasksAreUploaded = false;
                                            break;
                                        }
                                    }
                                    else if (vT.taskType == "question")
                                    {
                                        if (vT.sentDate.HasValue)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            allTasksAreUploaded = false;
                                            break;
                                        }
                                    }
                                    else if (vT.taskType == "photo")
                                    {
                                        // A photo task must always have its own sentDate. If it
                                        // has photos and no no-visit reason, every photo must also
                                        // have a photoSentDate. For example, a sent task with two
                                        // photos, one of them unsent, blocks the visit. The break
                                        // below only leaves the photo loop.
                                        var noVisitReason = db.Query<DBNoVisitPhotoReason>("SELECT * FROM DBNoVisitPhotoReason WHERE dbVisitId = ? AND taskId = ?", visit.dbVisitId, vT.taskId).ToList();
                                        var photo = db.Query<DBPhotoDescription>("SELECT * FROM DBPhotoDescription WHERE dbVisitId = ? AND taskId = ?", visit.dbVisitId, vT.taskId).ToList();

                                        if (noVisitReason != null && photo != null)
                                        {
                                            if (noVisitReason.Count() == 0 && photo.Count() == 0)
                                            {
                                                if (!vT.sentDate.HasValue)
                                                {
                                                    allTasksAreUploaded = false;
                                                }
                                            }
                                            if (noVisitReason.Count() > 0)
                                            {
                                                if (!vT.sentDate.HasValue)
                                                {
                                                    allTasksAreUploaded = false;
                                                }
                                            }
                                            if (noVisitReason.Count() == 0 && photo.Count() > 0)
                                            {
                                                if (!vT.sentDate.HasValue)
                                                {
                                                    allTasksAreUploaded = false;
                                                }

                                                foreach (DBPhotoDescription p in photo)
                                                {
                                                    if (!p.photoSentDate.HasValue)
                                                    {
                                                        allTasksAreUploaded = false;
                                                        break;
                                                    }

                                                }

                                            }
                                        }

                                    }
                                }

                                if (allTasksAreUploaded)
                                {
                                    // Each visit that is ready gets a newly created and
                                    // authenticated client.
                                    JsonServiceClient client = new JsonServiceClient(Constants.WebServiceUrl);
                                    Authenticate(client);

                                    AppApi.ServiceModel.Responses.Visit finishedVisit = null;

                                    try
                                    {
                                        // First checks whether the server already lists the visit
                                        // as finished. Any error of this request is swallowed and
                                        // treated as "not finished", which leads to the
                                        // FinishVisit call below.
                                        finishedVisit = client.Get<AppApi.ServiceModel.Responses.Visit>(new AppApi.ServiceModel.Requests.GetVisit { visitStateFilter = AppApi.ServiceModel.Requests.VisitStateFilter.FinishedOnly, visitId = visit.visitId });
                                    }
                                    catch (Exception) { }

                                    if (finishedVisit != null)
                                    {
                                        // The visit is already finished on the server, so only its
                                        // finishedDate is copied, and no FinishVisit request is
                                        // sent.
                                        visit.finishedDate = finishedVisit.finishedDate;

                                        db.Update(visit);
                                    }
                                    else
                                    {
                                        // Asks the server to finish the visit. The local visit is
                                        // updated, and flagged isVisitTaskUploaded, only when the
                                        // response carries a finishedDate.
                                        var fVisit = client.Send<AppApi.ServiceModel.Responses.Visit>(new AppApi.ServiceModel.Requests.FinishVisit(visit.visitId));

                                        if (fVisit.finishedDate != null)
                                        {
                                            visit.finishedDate = fVisit.finishedDate;
                                            visit.isVisitTaskUploaded = true;
                                            db.Update(visit);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Errors from the task queries, from Authenticate or from
                                // FinishVisit are recorded per visit, and the loop goes on with
                                // the next visit.
                                errorMessage = errorMessage + "Fehler beim Finalisieren des Besuches (dbVisitid: " + visit.dbVisitId + ", visitId: " + visit.visitId + "): " + e.Message + Environment.NewLine;
                            }
                        }

                        _wakeLock.Release();
                        RunOnUiThread(() =>
                        {
                            sendFinalizeVisitsDialog.Dismiss();
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            sendFinalizeVisitsDialog.Dismiss();
                        });
                    }

                    return true;
                });

            return done;
        }

        /// <summary>
        /// Reads the stored user name and password through the application context, so it also
        /// works without an activity instance. It sends a ServiceStack Auth request with RememberMe
        /// on the given client and returns the user name. If either value is missing, it throws and
        /// sends nothing.
        /// </summary>
        public static string Authenticate(JsonServiceClient client)
        {
            var settings = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

            var username = settings.GetString("userName", "");
            var password = settings.GetString("password", "");

            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                client.Send<ServiceStack.Common.ServiceClient.Web.AuthResponse>(new ServiceStack.Common.ServiceClient.Web.Auth
                {
                    UserName = username,
                    Password = password,
                    RememberMe = true
                });

                return username;
            }

            throw new Exception("User not Authorised.");
        }
    }
}
