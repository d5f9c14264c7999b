/*
 * Synchronizes local meetings and students with a sync server and handles account calls. SyncAll
 * collects the changed meets and students into this object, which is serialized to JSON, zipped
 * and posted with the sync token. The zipped reply is read back as another SyncList and merged
 * into MainSettings, students before meets. The class is therefore both request and reply, and the
 * server alone fills Error and LoginError. One instance is kept in Current, and syncInProgress
 * prevents overlapping runs while the main window's sync button is disabled and then re-enabled
 * with the result.
 */
using MelnoDex;
using MelnoDex.Common;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TeoSchool.Code.Entity;
using TeoSchool.Properties;

namespace TeoSchool.Code.Sync
{
    public class SyncList : AppSettings
    {
        /// <summary>
        /// Students whose LastUpdate is pushed just past the new LastSync after a merge; the list
        /// is rebuilt at the start of each reply merge.
        /// </summary>
        private List<Student> studentsForSecondaryUpdates = new List<Student>();
    
        public List<Student> SyncStudents { get; set; } = new List<Student>();
        public List<MeetInfo> SyncMeets { get; set; } = new List<MeetInfo>();
        public CongregationInfo Congregation { get; set; }
        public DateTime LastSync { get; set; } = MainSettings.Current.LastSync;

        /// <summary>
        /// At 20 seconds per pause, ten retries after the first failure mean about 200 seconds of
        /// waiting.
        /// </summary>
        private const int MaxConnectTries = 10;
        /// <summary>
        /// Endpoint paths such as sync/auth are appended directly, so the configured value needs a
        /// trailing slash.
        /// </summary>
        public static string MainApiUrl { get; set; } = ConfigurationManager.AppSettings["SyncApiUrl"] ?? "https://school-sync.example/api/";
    
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("loginError")]
        public bool LoginError { get; set; }
        private static SyncList current;

        public static SyncList Current
        {
            // Loaded from sync.config on first access and cached for the rest of the process.
            get { return current ?? (current = Load<SyncList>("sync.config")); }
        }

        private bool syncInProgress;

        /// <summary>
        /// These counts are local results and are left out of the JSON sent to the server.
        /// </summary>
        [JsonIgnore]
        public int UpdateCount { get; private set; }

        [JsonIgnore]
        public int NewCount { get; private set; }

        public void SyncAll()
        {
            // Does nothing while a sync is running or when no token is stored.
            if (syncInProgress) return;

            if (string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken))
            {
                return;
            }

            try
            {
                // Invoke blocks until the UI thread has disabled the button; a
                // TaskCanceledException here means the dispatcher is shutting down, so the sync is
                // dropped.
                Application.Current?.Dispatcher.Invoke(() => Windows.MainWindow.Current.DisableSyncButton());
            }
            catch (TaskCanceledException)
            {
                // ignore
                return;
            }

            // The sync runs on the calling thread, and so do any retry sleeps.
            TrySyncAll();
        }

        private int retries;
        
        private void TrySyncAll()
        {
            syncInProgress = true;
            var args = new DownloadResultEventArgs();
            
            try
            {
                SyncMeetsAndStudents(args);
            }
            catch (WebException)
            {
                // A network failure retries by calling SyncAll again after syncInProgress is
                // cleared, since otherwise SyncAll would return at once. The finally block of each
                // nested level still runs, so EnableSyncButton is called once per level, and the
                // outer levels pass args with UpdateCount and Error unset.
                if (retries++ < MaxConnectTries)
                {
                    Thread.Sleep(1000 * 20);
                    syncInProgress = false;
                    SyncAll();
                }
                else
                {
                    // After the last retry the counter is reset and the run ends with neither a
                    // count nor an error.
                    retries = 0;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including a server error thrown as TeokratException, is
                // reported through args and logged.
                args = new DownloadResultEventArgs { UpdateCount = null, Error = ex.Message };

                LogFile.Default.WriteErrorToTelegram(ex, $"Sync error for {this.Congregation.Uid} from {MainSettings.Current.SyncUser}");
            }
            finally
            {
                syncInProgress = false;
                
                // Runs after both success and failure, so the button is re-enabled with the
                // outcome.
                Application.Current?.Dispatcher.Invoke(
                    () => ((Windows.MainWindow) Application.Current?.MainWindow)?.EnableSyncButton(this, args));
            }
        }

        private void SyncMeetsAndStudents(DownloadResultEventArgs args)
        {
            UpdateCount = NewCount = 0;
            
            SyncMeets = MainSettings.Current.Meets.Values.Where(meet => meet.HasChanges).ToList();
            SyncStudents = MainSettings.Current.Students.Values.Where(student => student.HasChanges).ToList();
            
            Congregation = CongregationInfo.FromCurrentSettings();

            // The server is skipped only when nothing changed and the last sync is under 30
            // minutes old. With no changes, a sync 10 minutes ago reports 0 without a request,
            // while a sync 45 minutes ago still runs DoSync to pull server changes.
            var emptySync = SyncMeets.Count == 0 && SyncStudents.Count == 0 && (DateTime.Now - MainSettings.Current.LastSync).TotalMinutes < 30;
            
            args.UpdateCount = emptySync ? 0 : DoSync();

            // This is reached only after a successful exchange, so a later failure starts a fresh
            // retry count.
            retries = 0;
        }

        private int? DoSync()
        {
            using (var c = new WebClient())
            {
                // The request and the reply are both single-entry zip archives of JSON.
                var request = SaveAndZip();
                var result = c.UploadData(MainApiUrl + "sync/" + MainSettings.Current.SyncToken, request);
                return SyncWithServerData(UnZip(result));
            }
        }

        private int? SyncWithServerData(byte[] result)
        {
            var asString = Encoding.UTF8.GetString(result);

            var newList = JsonConvert.DeserializeObject<SyncList>(asString);

            // A reply that does not parse into a SyncList, or one that carries an Error, is
            // handled here and not merged.
            if (newList == null || !string.IsNullOrEmpty(newList.Error))
            {
                // When the server sends no message, the error shows the first 100 characters of
                // the raw reply.
                var error = newList?.Error ?? "Unknown error - " + asString.TruncateText(100);
                
                if (newList?.LoginError == true)
                {
                    // A login error clears the token, so later SyncAll calls return early until
                    // the user logs in again; -1 is reported as the count.
                    MainSettings.Current.SyncToken = null;
                    return -1;
                }
                
                throw new TeokratException(error);
            }

            // Students are merged before meets, and the secondary-update list is rebuilt so it
            // holds only this reply's merges.
            studentsForSecondaryUpdates = new List<Student>();
            SyncStudentsWithServer(newList.SyncStudents);
            SyncMeetsWithServer(newList.SyncMeets);

            newList.Congregation?.UpdateCurrentSettings();

            // Nullable addition: 3 meets and 2 students give 5, but a null list makes total null,
            // which fails the > 0 test and is returned as a null count.
            var total = newList.SyncMeets?.Count + newList.SyncStudents?.Count;

            if (total > 0 || studentsForSecondaryUpdates.Count > 0)
            {
                MainSettings.Current.LastSync = DateTime.UtcNow;
                // This is computed after LastSync is stored, so each such student's LastUpdate is
                // just over a second later than LastSync.
                studentsForSecondaryUpdates.ForEach(s => s.LastUpdate = DateTime.UtcNow.AddSeconds(1));
                MainSettings.SaveSettings(false);
            }

            return total;
        }

        private void SyncStudentsWithServer(List<Student> newStudents)
        {
            if (newStudents == null || newStudents.Count == 0) return;

            var addedStudents = new List<Student>();
            var needRestart = false;
            
            foreach (var syncStudent in newStudents)
            {
                // Server students are matched to local ones by Uid, not by the dictionary's Id
                // key.
                var student = MainSettings.Current.Students
                    .Where(s => s.Value.Uid == syncStudent.Uid)
                    .Select(s => s.Value)
                    .FirstOrDefault();

                if (student == null)
                {
                    addedStudents.Add(syncStudent);
                    NewCount++;
                }
                else if (student.Id != syncStudent.Id) // old students of conflicts
                {
                    // For the same Uid under a different Id, the local entry is dropped and the
                    // server copy goes through the add pass like a new student.
                    MainSettings.Current.Students.Remove(student.Id);
                    student = syncStudent;
                    addedStudents.Add(student);
                    NewCount++;
                }
                else
                {
                    // For the same Uid and Id, the updates are copied into the existing object in
                    // place.
                    student.CopyUpdatesFrom(syncStudent);
                }
            }

            // In the second pass a free Id is added directly at the end, while a taken Id is
            // resolved by merging or by asking the user.
            foreach (var student in addedStudents)
            {
                if (MainSettings.Current.Students.ContainsKey(student.Id))
                {
                    var existing = MainSettings.Current.Students[student.Id];

                    // When the name matches the holder of that Id, the incoming copy is merged
                    // into it and marked Deleted, and both go to the secondary-update list.
                    if (student.FullName == existing.FullName)
                    {
                        existing.CopyUpdatesFrom(student);
                        student.Deleted = true;
                        studentsForSecondaryUpdates.Add(student);
                        studentsForSecondaryUpdates.Add(existing);
                        continue;
                    }

                    // Otherwise, any local student with the same full name takes the merge.
                    var user = MainSettings.Current.Students.Values
                            .FirstOrDefault(s => s.FullName == student.FullName);

                    if (user != null)
                    {
                        user.CopyUpdatesFrom(student);
                        student.Deleted = true;
                        studentsForSecondaryUpdates.Add(student);
                        studentsForSecondaryUpdates.Add(user);
                        continue;
                    }

                    // Only a name clash with no match reaches the user. Yes merges into the Id
                    // holder, No keeps both, and Cancel stops the whole pass, so later students
                    // are not added and no restart happens.
                    switch (MessageBox.Show(
                                string.Format(Resources.MessageBox_StudentDuplicate, existing.FullName, student.FullName),
                                Resources.MessageBox_Question, MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            existing.CopyUpdatesFrom(student);
                            student.Deleted = true;
                            studentsForSecondaryUpdates.Add(student);
                            studentsForSecondaryUpdates.Add(existing);
                            continue;
                        case MessageBoxResult.No:
                            // The new Id is one above the largest of the local keys and the
                            // incoming Ids, so a local max of 40 and an incoming max of 42 give
                            // 43. Keys is not empty here because ContainsKey just matched.
                            student.Id = Math.Max(MainSettings.Current.Students.Keys.Max(), 
                                              addedStudents.Select(s => s.Id).Max()) + 1;
                            MainSettings.Current.Students.Add(student.Id, student);
                            studentsForSecondaryUpdates.Add(student);
                            needRestart = true;
                            continue;
                        case MessageBoxResult.Cancel:
                            return;
                        default:
                            throw new InvalidOperationException($"Cannot override student {existing.FullName} ({existing.Id}) with {student.FullName}."); 
                    }
                }

                MainSettings.Current.Students.Add(student.Id, student);
            }
            
            if (needRestart)
            {
                // Settings are saved before the message and the shutdown so the new Ids persist.
                MainSettings.Current.Save();
                MessageBox.Show("Перезапустите приложение");
                Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
            }

        }
        
        private static void SyncMeetsWithServer(List<MeetInfo> newMeets)
        {
            // Each server meet overwrites the local meet found by its WeekFrom date; a null list
            // throws here and TrySyncAll catches it.
            newMeets.ForEach(m =>
                MainSettings.FindMeetByDate(m.WeekFrom)
                    .CopyUpdatesFrom(m));
        }

        public static bool Login(string email, string password, bool register = false)
        {
            WebClient c = null;

            try
            {
                c = new WebClient()
                {
                    Encoding = Encoding.UTF8
                };

                // The anonymous object's property names become the JSON field names the server
                // reads, and name repeats the email.
                var request = new { email, password, timeStamp = new Random().Next(), name = email, needRegister = register, congregation = MainSettings.Current.CongregationName };
                c.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                var infoJSON = c.UploadString(new Uri(MainApiUrl + "sync/auth"), "POST", JsonConvert.SerializeObject(request));
                var info = JsonConvert.DeserializeObject<AuthenticateInfo>(infoJSON);

                // When the server asks for registration, the user is asked to confirm, then local
                // identity is reset and Login is called again with register set.
                if (info?.NeedRegister == true)
                {
                    if (Utils.AskQuestion(Resources.MessageBox_Registration, Resources.MessageBox_RegistrationBody))
                    {
                        PrepareCurrentDataForNewGroup();
                        return Login(email, password, true);
                    }

                    return false;
                }

                if (!String.IsNullOrWhiteSpace(info?.Token))
                {
                    // A non-empty token logs the user in, and the whole reply, the token and the
                    // user name are stored in settings.
                    MainSettings.Current.SyncInfo = info;
                    MainSettings.Current.SyncToken = info.Token;
                    MainSettings.Current.SyncUser = info.Name;
                    return true;
                }

                // With no token and no registration request, the server's error text, if any,
                // follows the login error message.
                Utils.ShowErrorMessage(Resources.MessageBox_Error, Resources.MessageBox_LoginError + "\r\n" + info?.Error);
                return false;
            }
            catch (Exception ex)
            {
                // Network and parse failures are shown, logged and turned into false, so callers
                // see only success or failure.
                Utils.ShowErrorMessage(Resources.MessageBox_Error, Resources.MessageBox_LoginError + "\r\n" + ex.Message);
                LogFile.Default.WriteException(ex, "Login");
                return false;
            }
            finally
            {
                c?.Dispose();
            }
        }

        private static void PrepareCurrentDataForNewGroup()
        {
            // Only Uid changes here; Ids, which the dictionary and the meets' id arrays use, stay
            // as they are.
            MainSettings.Current.CongregationUid = null;
            
            // students are real users, we cannot use them twice in the server base
            foreach (var student in MainSettings.AllCurrentStudents)
            {
                student.Uid = Guid.NewGuid();
            }
        }

        public static List<UserInfo> LoadUsers()
        {
            WebClient c = null;

            try
            {
                c = new WebClient()
                {
                    Encoding = Encoding.UTF8
                };

                c.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                // Uses the token from the stored login info, not SyncToken.
                var usersJSON = c.DownloadString(new Uri(MainApiUrl + "sync/users/" + MainSettings.Current.SyncInfo?.Token));

                // A literal false reply gives null, while a failure gives an empty list after the
                // error is shown, so callers can tell the two apart.
                if (usersJSON == "false")
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<List<UserInfo>>(usersJSON);
            }
            catch (Exception ex)
            {
                Utils.ShowErrorMessage(Resources.MessageBox_Error, ex.Message);
                LogFile.Default.WriteException(ex, "Load Users");
                return new List<UserInfo>();
            }
            finally
            {
                c?.Dispose();
            }
        }

        private byte[] SaveAndZip()
        {
            // Only public properties are serialized, so the JsonIgnore counts and the private
            // fields stay out of the request.
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
            using (var inputStream = new MemoryStream(json))
            using (var storageStream = new MemoryStream())
            using (var zipOut = new ZipOutputStream(storageStream) { IsStreamOwner = false })
            {
                // Because IsStreamOwner is false, closing zipOut leaves storageStream open; Close
                // must come before ToArray so the archive's end records are written.
                zipOut.SetLevel(3);
                var zipEntry = new ZipEntry("sync") {DateTime = DateTime.Now };
                zipOut.PutNextEntry(zipEntry);
                StreamUtils.Copy(inputStream, zipOut, new byte[4096]);
                zipOut.CloseEntry();
                zipOut.Close();
                storageStream.Position = 0;
                return storageStream.ToArray();
            }
        }

        private byte[] UnZip(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var storageStream = new MemoryStream())
            using (var zipStream = new ZipInputStream(input) { IsStreamOwner = false })
            {
                // Only the first entry is read. A reply with no entry returns null, which makes
                // the decoding in SyncWithServerData throw, and that is reported as a sync error.
                var zipEntry = zipStream.GetNextEntry();
                if (zipEntry == null) return null;
                StreamUtils.Copy(zipStream, storageStream, new byte[4096]);
                storageStream.Position = 0;
                return storageStream.ToArray();
            }
        }

        public static UserInfo AddUser(Student student, string userName, string password)
        {
            WebClient c = null;

            try
            {
                c = new WebClient()
                {
                    Encoding = Encoding.UTF8
                };

                // Links the new account to the student by name, Id and Uid, and authorizes it with
                // the stored login token.
                var request = new { name = userName, password, studentName = student.FullName, studentId = student.Id, studentUid = student.Uid, teoSyncVersion = 1, token = MainSettings.Current.SyncInfo?.Token, smallBook = true };

                c.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                var userJson = c.UploadString(new Uri(MainApiUrl + "sync/registerUser"), "POST", JsonConvert.SerializeObject(request));
                var user = JsonConvert.DeserializeObject<UserInfo>(userJson);

                return user;
            }
            catch (Exception ex)
            {
                Utils.ShowErrorMessage(Resources.MessageBox_Error, ex.Message);
                LogFile.Default.WriteException(ex, "Register User");
                // Null means the call failed, and the error has already been shown and logged.
                return null;
            }
            finally
            {
                c?.Dispose();
            }
        }

        public static UserInfo UpdateUser(UserInfo user)
        {
            WebClient c = null;

            try
            {
                c = new WebClient()
                {
                    Encoding = Encoding.UTF8
                };

                c.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                // Posts the whole user object and returns the server's version of it; unlike
                // AddUser, this call authorizes with SyncToken in the path.
                var userJson = c.UploadString(new Uri(MainApiUrl + "sync/updateUser/" + MainSettings.Current.SyncToken), "POST", JsonConvert.SerializeObject(user));
                user = JsonConvert.DeserializeObject<UserInfo>(userJson);
                return user;
            }
            catch (Exception ex)
            {
                Utils.ShowErrorMessage(Resources.MessageBox_Error, ex.Message);
                LogFile.Default.WriteException(ex, "Update User");
                return null;
            }
            finally
            {
                c?.Dispose();
            }
        }
    }
}
