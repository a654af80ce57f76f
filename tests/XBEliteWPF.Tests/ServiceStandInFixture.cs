using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// Starts the service stand-in under Mono with its sample controllers file for the tests of
    /// the service clients, and stops it after them. Its output lines (one per command handled)
    /// are kept.
    /// </summary>
    public class ServiceStandInFixture : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public ServiceStandInFixture()
        {
            string root = Path.GetDirectoryName(typeof(ServiceStandInFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "XBElite.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string folder = Path.Combine(root, "stubs", "ServiceStandIn");
            string exe = Path.Combine(folder, "bin", "Debug", "net48", "ServiceStandIn.exe");
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" \"{Path.Combine(folder, "controllers.sample.json")}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null)
                {
                    lock (_lines)
                    {
                        _lines.Add(e.Data);
                    }
                }
            };
            _process.Start();
            _process.BeginOutputReadLine();
            WaitForLine(l => l.StartsWith("ServiceStandIn: listening"));

            // One licensing client for all tests: its pipe is static, and a client's finalizer
            // closes it.
            LicensingCommunicator = new LicensingCommunicator(new AdminOperationsDecider());
            Task.Run(() => LicensingCommunicator.ReinitService(false)).Wait();

            // One service client for all tests, behind the tests' own licence double, for the
            // same reason; the tests of other parts hand it to the program as App's client.
            Communicator = new XBServiceCommunicator(new AdminOperationsDecider(), new ValidLicenceDouble());
            Task.Run(() => Communicator.ReinitService(false)).Wait();
        }

        public LicensingCommunicator LicensingCommunicator { get; }

        public XBServiceCommunicator Communicator { get; }

        public string[] Lines
        {
            get
            {
                lock (_lines)
                {
                    return _lines.ToArray();
                }
            }
        }

        public string WaitForLine(Func<string, bool> match)
        {
            for (int i = 0; i < 200; i++)
            {
                string line = Lines.FirstOrDefault(match);
                if (line != null)
                {
                    return line;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("The service stand-in wrote no such line");
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit(5000);
            }
            _process.Dispose();
        }
    }

    /// <summary>
    /// A test that hands the program the fixture's connected client as App's client, and gives
    /// the one before back after it.
    /// </summary>
    public abstract class ConnectedAppTest : IDisposable
    {
        private readonly IXBServiceCommunicator _communicator = App.XBServiceCommunicator;

        protected ConnectedAppTest(ServiceStandInFixture standIn)
        {
            App.XBServiceCommunicator = standIn.Communicator;
        }

        public virtual void Dispose()
        {
            App.XBServiceCommunicator = _communicator;
        }
    }

    [CollectionDefinition("ServiceStandIn")]
    public class ServiceStandInCollection : ICollectionFixture<ServiceStandInFixture>
    {
    }
}
