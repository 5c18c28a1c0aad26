/*
 * Checks how the RegisterService singleton treats TunesCare.dat when it is absent, holds a code
 * that does not match its name, or cannot be read, and how Register treats a wrong code. xUnit
 * builds a new instance for each test, so the constructor subscribes to RegistionChangedEvent,
 * Dispose unsubscribes, and raised holds only one test's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TunesCare.Helper;
using TunesCare.Manager;
using WebLogWrapper;
using Xunit;

namespace TunesCare.Tests
{
    [Collection("Program")]
    public class RegistrationTests : IDisposable
    {
        private readonly string regFile;
        private readonly List<RegistrationState> raised = new List<RegistrationState>();

        public RegistrationTests()
        {
            // The file is expected in an AppVendor folder under the application-data folder, which
            // TestEnvironment points at Folder.
            regFile = Path.Combine(TestEnvironment.Folder, "AppVendor", "TunesCare.dat");
            RegisterService.GetInstance().RegistionChangedEvent += raised.Add;
        }

        [Fact]
        public void StartupCheckWithoutRegistrationFileGivesNoRegFile()
        {
            File.Delete(regFile);
            Assert.Equal(RegistrationState.NoRegFile, RegisterService.GetInstance().CheckRegFileWithoutNet());
            Assert.Equal(RegistrationState.NoRegFile, RegisterService.GetInstance().CheckRegFile());
            Assert.Equal(RegistrationState.NoRegFile, RegisterService.GetInstance().CurrentState);
        }

        [Fact]
        public void StartupCheckRemovesARegistrationFileWhoseCodeDoesNotMatchItsName()
        {
            // The file holds a RegistionInfo serialized with Object2Binary; its code fails the
            // check for its name, so the check must return NotMatch, raise it once and delete the
            // file.
            File.WriteAllBytes(regFile, ObjSerializer.Object2Binary(new RegistionInfo() { Name = "user@mail.example", Code = "0A0A0A-0A0A0A-0A0A0A-0A0A0A-0A0A0A0A" }));

            Assert.Equal(RegistrationState.NotMatch, RegisterService.GetInstance().CheckRegFileWithoutNet());

            Assert.Equal(RegistrationState.NotMatch, Assert.Single(raised));
            Assert.Equal(RegistrationState.NotMatch, RegisterService.GetInstance().CurrentState);
            Assert.False(File.Exists(regFile));
        }

        [Fact]
        public void UnreadableRegistrationFileRaisesRegError()
        {
            File.WriteAllText(regFile, "not a registration");

            // Content that cannot be deserialized raises RegError through the event, while the
            // returned state is NoRegFile.
            Assert.Equal(RegistrationState.NoRegFile, RegisterService.GetInstance().CheckRegFileWithoutNet());

            Assert.Equal(RegistrationState.RegError, Assert.Single(raised));
            File.Delete(regFile);
        }

        [Fact]
        public void RegisterWithAWrongCodeGivesNotMatch()
        {
            File.Delete(regFile);
            // Assert.Single below also requires this check, run with no file, to raise no event,
            // so the one event comes from Register.
            RegisterService.GetInstance().CheckRegFileWithoutNet();

            Assert.Equal(RegistrationState.NotMatch, RegisterService.GetInstance().Register("user@mail.example", "0A0A0A-0A0A0A-0A0A0A-0A0A0A-0A0A0A0A"));

            Assert.Equal(RegistrationState.NotMatch, Assert.Single(raised));
            Assert.Equal(RegistrationState.NotMatch, RegisterService.GetInstance().CurrentState);
        }

        public void Dispose()
        {
            RegisterService.GetInstance().RegistionChangedEvent -= raised.Add;
        }
    }
}
