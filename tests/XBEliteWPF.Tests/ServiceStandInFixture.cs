using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Services;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using Xunit;

namespace XBEliteWPF.Tests
{
    /// <summary>
    /// Starts the service stand-in under Mono with a copy of its sample controllers file (which a
    /// test may rewrite: the stand-in reads it again) for the tests of the service clients, and
    /// stops it after them. Its output lines (one per command handled) are kept. The program's
    /// usage statistics are turned off through its own setting (AllowAnonymousReport) and left
    /// off: test runs share Mono's registry, and under Mono there is no urlmon.dll to send them.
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
            ControllersFile = Path.Combine(Path.GetTempPath(), "ServiceStandIn-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(folder, "controllers.sample.json"), ControllersFile);
            RegistryHelper.SetString("", "AllowAnonymousReport", "0");
            _process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" \"{ControllersFile}\"")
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

        public string ControllersFile { get; }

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
            File.Delete(ControllersFile);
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
