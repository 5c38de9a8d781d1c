/*
 * Checks the request and response model that sending relies on. Upload URLs are built only once
 * their parts, or for signatures the `sentDate`, are present. `QuestionResult` trims its date and
 * time values, and results compare equal by task and visit. The `DBUser` table can be created, and
 * `Photo` stores its extension without the dot.
 */
using System;
using AppApi.ServiceModel.Requests;
using AppApi.ServiceModel.Responses;
using SQLite;
using SyteNo.Classfiles.SQLite;
using Xunit;

namespace SyteNo.Tests
{
    /// <summary>
    /// the rules of the API model that sending rests on
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void PhotoUploadUrlNeedsVisitTaskAndGuid()
        {
            var guid = Guid.NewGuid();
            // With visitId "5002", taskId "T2" and the guid in "N" format (32 hex digits, no
            // hyphens), the URL is "visits/5002/taskresults/photo/T2/" + guid + "/". An empty
            // visitId or an unset photoGuid makes the method return null instead of a URL.
            Assert.Equal("visits/5002/taskresults/photo/T2/" + guid.ToString("N") + "/", new AddPhoto { visitId = "5002", taskId = "T2", photoGuid = guid }.PhotoUploadUrl());
            Assert.Null(new AddPhoto { visitId = "", taskId = "T2", photoGuid = guid }.PhotoUploadUrl());
            Assert.Null(new AddPhoto { visitId = "5002", taskId = "T2" }.PhotoUploadUrl());
        }

        [Fact]
        public void SignPictureUrlOnlyAfterTheResultWasSent()
        {
            var result = new SignTaskResult { visitId = "5002", taskId = "T3" };
            // Before `sentDate` is set the picture URL is null. Once `sentDate` has a value it
            // becomes "visits/5002/taskresults/sign/T3/".
            Assert.Null(result.PictureUploadUrl());
            result.sentDate = DateTime.Now;
            Assert.Equal("visits/5002/taskresults/sign/T3/", result.PictureUploadUrl());
        }

        [Fact]
        public void QuestionResultKeepsTheDateOfADateAndTheTimeOfATimeSpan()
        {
            var result = new QuestionResult("105", "C2")
            {
                dateAnswer = new DateTime(2026, 12, 24, 15, 30, 12),
                timeSpanStart = new DateTime(2026, 12, 11, 8, 15, 30),
                timeSpanEnd = null
            };
            // The date answer drops its time part, so 24.12.2026 15:30:12 is read back as
            // 24.12.2026 00:00. A time-span value keeps only its time, placed on 1 Jan 1900, so
            // 8:15:30 becomes 1900-01-01 08:15:30. A null end stays null.
            Assert.Equal(new DateTime(2026, 12, 24), result.dateAnswer);
            Assert.Equal(new DateTime(1900, 1, 1, 8, 15, 30), result.timeSpanStart);
            Assert.Null(result.timeSpanEnd);
        }

        [Fact]
        public void ResultsAreEqualOnlyForTheSameTaskAndVisit()
        {
            Assert.Equal(new SignTaskResult { taskId = "T1", visitId = "23" }, new SignTaskResult { taskId = "T1", visitId = "23" });
            // The unequal pairs differ in both taskId and visitId.
            Assert.NotEqual(new SignTaskResult { taskId = "T1", visitId = "23" }, new SignTaskResult { taskId = "T12", visitId = "3" });
            Assert.NotEqual(new ExpectedTaskResult { taskId = "T1", visitId = "23" }, new ExpectedTaskResult { taskId = "T12", visitId = "3" });
        }

        [Fact]
        public void UserTableCanBeCreated()
        {
            // Uses an in-memory SQLite database. The test passes as long as creating the `DBUser`
            // table does not throw.
            using (var db = new SQLiteConnection(":memory:"))
                db.CreateTable<DBUser>();
        }

        [Fact]
        public void PhotoFileExtensionWithoutDot()
        {
            Assert.Equal("jpg", new Photo { fileExtension = ".jpg" }.fileExtension);
            // A null extension is read back as an empty string.
            Assert.Equal("", new Photo { fileExtension = null }.fileExtension);
        }
    }
}
