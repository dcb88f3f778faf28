/*
 * Drives TelvidorBackboneConnection through login against a DataServerFixture. Start creates and
 * starts a connection inside _Fixture.On, records the data server and login status steps it
 * reports, and waits for its ConnectEventHandler. Tests then call Validate inside On and read
 * ReceivedLoginResponse and ValidUser. Every connection is kept in _Connections so that Dispose
 * can dispose them inside On before disposing the fixture.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daltemex.Backbone;
using Daltemex.BackboneHelper;
using Daltemex.BackboneShared;
using Daltemex.Data.Tests;
using Xunit;

namespace Daltemex.Login.Tests
{
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Name given to the DataFolder that holds the login items posted in the settings test.
        /// </summary>
        private const string LoginFolder = "3CCFA7E9-CE8B-40a4-8920-CD5299D0FD05";
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly List<TelvidorBackboneConnection> _Connections = new List<TelvidorBackboneConnection>();
        /// <summary>
        /// These lists are filled by every connection started in a test, so the tests read only
        /// their last entry.
        /// </summary>
        private readonly List<ConnectStatusNotification> _DataServerSteps = new List<ConnectStatusNotification>();
        private readonly List<ConnectStatusNotification> _LoginSteps = new List<ConnectStatusNotification>();

        public void Dispose()
        {
            _Fixture.On(() => _Connections.ForEach(c => c.Dispose()));
            _Fixture.Dispose();
        }

        /// <summary>A login connection started as the dialog starts it, once the data server's settings arrived.</summary>
        private TelvidorBackboneConnection Start()
        {
            // Set by ConnectEventHandler. Start waits up to 20 seconds for it and fails the test
            // with a message if it is never set.
            var connected = new ManualResetEvent(false);
            var connection = _Fixture.On(() =>
            {
                var c = new TelvidorBackboneConnection();
                c.DsConnectEventHandler += step => _DataServerSteps.Add(step);
                c.LoginConnectRepsonseEventHandler += step => _LoginSteps.Add(step);
                c.ConnectEventHandler += () => connected.Set();
                c.Startup();
                return c;
            });
            _Connections.Add(connection);
            Assert.True(connected.WaitOne(TimeSpan.FromSeconds(20)), "The connection did not report its settings.");
            return connection;
        }

        [Fact]
        public void Login_CredentialsPosted_AnswerMakesValidUser()
        {
            var connection = Start();
            // By default the fixture's server leaves permissions off.
            Assert.False(TelvidorLoginSettings.UsePermissions);
            // What Studio waits for before it logs in: the data server connected, its login queue answering.
            Assert.Equal(ConnectStatusNotification.Success, _DataServerSteps[_DataServerSteps.Count - 1]);
            Assert.Equal(ConnectStatusNotification.Validating, _LoginSteps[_LoginSteps.Count - 1]);

            _Fixture.On(() => connection.Validate("DOMAIN", "someone", "secret", "False"));

            Assert.True(connection.ReceivedLoginResponse);
            Assert.True(connection.ValidUser);
        }

        [Fact]
        public void Login_WithPermissions_EachAnswerDecides()
        {
            // UsePermissions is set on the server before Start, so
            // TelvidorLoginSettings.UsePermissions is true once the connection has its settings.
            _Fixture.Server.UsePermissions = true;
            var connection = Start();
            Assert.True(TelvidorLoginSettings.UsePermissions);

            // With permissions on, the DOMAIN and someone credentials get an answer but not a
            // valid user. The current Windows domain and user name, with an empty password and
            // "True", are valid.
            _Fixture.On(() => connection.Validate("DOMAIN", "someone", "secret", "False"));
            Assert.True(connection.ReceivedLoginResponse);
            Assert.False(connection.ValidUser);

            _Fixture.On(() => connection.Validate(Environment.UserDomainName, Environment.UserName, string.Empty, "True"));
            Assert.True(connection.ValidUser);
        }

        [Fact]
        public void Login_NoDataServer_NoAnswer()
        {
            // With DALTEMEX_DATASERVER_PORT set to 1, the connection is started without Start's
            // wait, and Validate gets no login response.
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", "1");
            var connection = _Fixture.On(() =>
            {
                var c = new TelvidorBackboneConnection();
                c.Startup();
                return c;
            });
            _Connections.Add(connection);

            _Fixture.On(() => connection.Validate("DOMAIN", "someone", "secret", "False"));

            Assert.False(connection.ReceivedLoginResponse);
            Assert.False(connection.ValidUser);
        }

        [Fact]
        public void Settings_PostedToTheAgent_AreReadAtTheNextLogin()
        {
            var first = Start();
            var actionInfo = new TelvidorActionInfo();
            var folder = new DataFolder { Name = LoginFolder, Guid = Guid.NewGuid().ToString() };
            actionInfo.Folders.Add(folder);
            actionInfo.Items.Add(new DataItem { Name = "52F4B3EE-F02C-46fc-875A-CEE3F277C609", Value = string.Empty, DataFolderGuid = folder.Guid });
            actionInfo.Items.Add(new DataItem { Name = "5CBB9E7E-2234-4651-91B3-2E6E068E1EBF", Value = "operator", DataFolderGuid = folder.Guid });
            actionInfo.Items.Add(new DataItem { Name = "083DFA6F-6E35-4930-B018-DB1F51FE0B49", Value = "not a port", DataFolderGuid = folder.Guid });
            actionInfo.Items.Add(new DataItem { Name = "6AAE866C-4B60-4733-8C38-988163C6FA98", Value = "true", DataFolderGuid = folder.Guid });
            // The port is set before posting, so the test can show that the unreadable port value
            // does not replace it.
            TelvidorLoginSettings.LoginPort = "8790";
            _Fixture.On(() => first.PostNewLoginDlgSettings(actionInfo, ".", "daltemex.agent.n"));

            // The second connection reads the posted settings when it starts. It is already in
            // _Connections, so its return value is not kept.
            Start();

            // The posted "operator" becomes the user name, and the empty value gives way to the
            // current Windows domain. "not a port" leaves the earlier 8790, and "true" reads back
            // as "True".
            Assert.Equal("operator", TelvidorLoginSettings.LoginUsername);
            Assert.Equal(Environment.UserDomainName, TelvidorLoginSettings.LoginDomain);
            Assert.Equal("8790", TelvidorLoginSettings.LoginPort);
            Assert.Equal("True", TelvidorLoginSettings.LoginUseWinAuthDontShowDlg);
        }
    }
}
