/*
 * Drives the sync client against a stub server shared through the StubServer fixture. Each test
 * passes the fixture's Url into TempData.Run as an argument, so the body captures nothing. SignIn
 * points SyncList and HistoryService at the stub and logs in, by default registering a new
 * address, so every test has its own account. The cases cover signing in again, a wrong password,
 * adding and removing users, a stale token, and a week's history read from a second data folder
 * after two uploads.
 */
namespace TeoSchool.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using global::TeoSchool.Code;
    using global::TeoSchool.Code.Entity;
    using global::TeoSchool.Code.History;
    using global::TeoSchool.Code.Sync;
    using Xunit;

    /// <summary>
    /// Sign-in, user accounts, the sync upload and a week's history against stubs/sync_stub.py, each in its
    /// own data folder. Mono cannot load the message boxes the refusals end in, nor the merge of the sync
    /// reply (SyncStudentsWithServer names MessageBox and Application); those are followed through the code.
    /// </summary>
    public class SyncTests : IClassFixture<StubServer>
    {
        private readonly StubServer server;

        public SyncTests(StubServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Both URLs are static, so they must be set inside each new domain. A new GUID address is
        /// used unless one is given, and register set to true creates the account.
        /// </summary>
        private static string SignIn(string url, string email = null, bool register = true)
        {
            SyncList.MainApiUrl = url + "api/";
            HistoryService.HistoryUrl = url + "api/history/";
            email = email ?? Guid.NewGuid().ToString("N") + "@mail.example";
            Assert.True(SyncList.Login(email, "secret1", register));
            return email;
        }

        [Fact]
        public void RegisteredCongregationSignsInWithItsPassword()
        {
            TempData.Run(new Action<string>(url =>
            {
                var email = SignIn(url);
                var registered = MainSettings.Current.SyncInfo;
                Assert.True(registered.Roles.HasRole(AccessRoles.Admin));

                // Signing in again without registering is expected to keep the user id but give a
                // new token.
                Assert.True(SyncList.Login(email, "secret1"));
                Assert.Equal(registered.UserId, MainSettings.Current.SyncInfo.UserId);
                Assert.NotEqual(registered.Token, MainSettings.Current.SyncToken);
                Assert.Equal(email, MainSettings.Current.SyncUser);
            }), server.Url);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            TempData.Run(new Action<string>(url =>
            {
                var email = SignIn(url);
                // The token is cleared first so the assert after the refused login shows that no
                // token was stored.
                MainSettings.Current.SyncToken = null;

                // The refusal goes to Utils.ShowErrorMessage, whose MessageBox Mono cannot load.
                Assert.Throws<FileNotFoundException>(() => SyncList.Login(email, "secret2"));
                Assert.Null(MainSettings.Current.SyncToken);
            }), server.Url);
        }

        [Fact]
        public void AdministratorAddsAndRemovesUser()
        {
            TempData.Run(new Action<string>(url =>
            {
                SignIn(url);
                var student = new Student(true) { FullName = "Иванов Иван", IsMale = true };

                // A null Error means the stub accepted the user, who is then listed with the
                // student's id.
                var added = SyncList.AddUser(student, "ivanov@mail.example", "123456");

                Assert.Null(added.Error);
                Assert.Contains(SyncList.LoadUsers(), u => u.Uid == added.Uid && u.StudentId == student.Id);
                // Removal goes through UpdateUser with IsDeleted set, after which the user is no
                // longer listed.
                added.IsDeleted = true;
                SyncList.UpdateUser(added);
                Assert.DoesNotContain(SyncList.LoadUsers(), u => u.Uid == added.Uid);
            }), server.Url);
        }

        [Fact]
        public void UsersOfAStaleSessionAreNull()
        {
            TempData.Run(new Action<string>(url =>
            {
                SignIn(url);
                // A token the stub does not know is expected to make LoadUsers return null rather
                // than throw.
                MainSettings.Current.SyncInfo.Token = "stale";

                Assert.Null(SyncList.LoadUsers());
            }), server.Url);
        }

        [Fact]
        public void HistoryOfAWeekSyncedInOneFolderGivesItsEarlierVersionInAnother()
        {
            // The address is made outside both runs so the two data folders sign in to the same
            // account.
            var email = Guid.NewGuid().ToString("N") + "@mail.example";
            TempData.Run(new Action<string, string>((url, mail) =>
            {
                SignIn(url, mail);
                var student = new Student(true) { FullName = "Иванов Иван", LastUpdate = DateTime.UtcNow };
                MainSettings.Current.Students.Add(student.Id, student);
                student.AddHistory(new DateTime(2024, 3, 4), RoomNumber.FirstRoom, LessonNumber.SkillsFirst);
                var week = MainSettings.FindMeetByDate(new DateTime(2024, 3, 4));
                // LastUpdateStudents is stamped before each upload; between the two uploads the
                // second slot of room 1 changes from 5 to 8.
                week.Room1StudentIds = new[] { 0, 5, 6, 7 };
                week.LastUpdateStudents = DateTime.UtcNow;
                Upload();
                week.Room1StudentIds = new[] { 0, 8, 6, 7 };
                week.LastUpdateStudents = DateTime.UtcNow;
                Upload();
            }), server.Url, email);

            TempData.Run(new Action<string, string>((url, mail) =>
            {
                // With register set to false, the empty second folder signs in to the existing
                // account and holds no local copy of the week.
                SignIn(url, mail, false);
                using (var service = new HistoryService())
                {
                    var history = service.LoadMeetHistory(MainSettings.FindMeetByDate(new DateTime(2024, 3, 4))).Result;
                    // The history is ordered oldest first, so one step back from the latest upload
                    // gives the first, which has 5 in the second slot.
                    var navigator = new HistoryNavigator(history.OrderBy(h => h.SyncDate));
                    navigator.GoBack();
                    Assert.Equal(new[] { 0, 5, 6, 7 }, navigator.CurrentHistory.ToMeetInfo().Room1StudentIds);
                }
            }), server.Url, email);
        }

        /// <summary>
        /// SyncAll's run without its dispatcher calls; Mono stops it at the merge of the reply, after the upload.
        /// </summary>
        private static void Upload()
        {
            // The method is private, so it is found by name and invoked with a new
            // DownloadResultEventArgs.
            var run = typeof(SyncList).GetMethod("SyncMeetsAndStudents", BindingFlags.NonPublic | BindingFlags.Instance);
            var error = Assert.Throws<TargetInvocationException>(() => run.Invoke(SyncList.Current, new object[] { new DownloadResultEventArgs() }));
            // The inner FileNotFoundException is the expected stopping point, reached after the
            // upload has been sent.
            Assert.IsType<FileNotFoundException>(error.InnerException);
        }
    }
}
