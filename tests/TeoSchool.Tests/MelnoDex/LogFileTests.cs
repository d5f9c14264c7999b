/*
 * Tests MelnoDex's LogFile. WriteException must write an exception's type, message, description,
 * inner exception and stack to the default log. SendTelegramErrorAsync must either post the
 * report, with the current user, to the StubServer fixture, or log the failure when the post
 * fails. The class shares the "MelnoDex DATA" collection, so xUnit does not run it in parallel
 * with other classes in that collection while it changes the static default log.
 */
namespace TeoSchool.Tests.MelnoDex
{
    using System;
    using System.IO;
    using global::MelnoDex.Common;
    using Xunit;

    [Collection("MelnoDex DATA")]
    public class LogFileTests : IClassFixture<StubServer>
    {
        private readonly StubServer server;

        public LogFileTests(StubServer server)
        {
            this.server = server;
        }

        [Fact]
        public void WriteExceptionWritesTypeMessageDescriptionInnerAndStackToTheFile()
        {
            var file = Path.Combine(StubServer.TempDir(), "logs", "application.log");
            LogFile.SetDefaultLog(file, true);
            try
            {
                try
                {
                    throw new InvalidOperationException("outer failure", new ArgumentException("inner failure"));
                }
                catch (Exception e)
                {
                    LogFile.Default.WriteException(e, "while testing");
                }
            }
            finally
            {
                // Restores application.log as the default log, so later tests do not write into
                // this temporary file.
                LogFile.SetDefaultLog("application.log", true);
            }

            var text = File.ReadAllText(file);
            Assert.Contains("Exception of type InvalidOperationException was thrown", text);
            Assert.Contains("Message: outer failure", text);
            Assert.Contains("Description: while testing", text);
            Assert.Contains("Inner Exception of type ArgumentException Message: inner failure", text);
            // The stack trace must name the test method that threw.
            Assert.Contains(nameof(WriteExceptionWritesTypeMessageDescriptionInnerAndStackToTheFile), text);
        }

        /// <summary>
        /// The Telegram address is read from the config file, so the report is sent from an
        /// AppDomain whose config file names the stand-in (or a path it does not serve).
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("missing/", false)]
        public void SendTelegramErrorAsyncSendsTheReportWithCurrentUserOrLogsTheFailure(string path, bool delivered)
        {
            // The new domain's config holds the Telegram URL (the server root, or a path under
            // missing/ that the server does not serve), the bot token and the chat id.
            var domain = StubServer.DomainWithSettings("telegram", "TelegramApiUrl", server.Url + path, "TelegramBotToken", "123:ABC", "TelegramChatId", "-100500");
            var log = Path.Combine(StubServer.TempDir(), "application.log");
            // The callback runs in the other domain and reads the log path through GetData, not
            // from a captured local.
            domain.SetData("log", log);
            try
            {
                domain.DoCallBack(() =>
                {
                    LogFile.SetDefaultLog((string)AppDomain.CurrentDomain.GetData("log"), true);
                    LogFile.CurrentUser = "user@example.org|Центральное";
                    // Wait blocks until the send ends, so the message or the log entry exists
                    // before the domain is unloaded.
                    LogFile.SendTelegramErrorAsync(new InvalidOperationException("Сбой загрузки"), "New Exception").Wait();
                });
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            var messages = Path.Combine(server.DataDir, "telegram_messages.jsonl");
            if (delivered)
            {
                var message = File.ReadAllText(messages);
                Assert.Contains("\"token\": \"123:ABC\", \"chat_id\": \"-100500\"", message);
                Assert.Contains("New Exception\\r\\nUser: user@example.org|Центральное\\r\\nSystem.InvalidOperationException: Сбой загрузки", message);
                // A delivered report writes nothing to the log, so the log file is never created.
                Assert.False(File.Exists(log));
            }
            else
            {
                Assert.Contains("Description: Send error to Telegram", File.ReadAllText(log));
            }
        }
    }
}
