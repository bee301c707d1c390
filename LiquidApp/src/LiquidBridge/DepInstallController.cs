/*
 * Installs support dependencies through a separate helper process. It launches the helper with a
 * log directory argument, connects to it over local TCP, and relays the helper's progress to
 * subscribers as InstallerEvent notifications. Messages in both directions are JSON objects with
 * kind and details fields, each framed by a two-byte length prefix. Start runs StartHelper, then
 * ConnectToHelper, then loops on ReadMessage: it answers Welcome with Ready and maps every other
 * kind through EventTypeFromString until Finished arrives. The launched Process is kept in a field
 * so a failed connection can kill it.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text.Json;
using System.Net.Sockets;
using System.IO.Pipes;
using Liquid;

namespace LiquidBridge
{
    /// <summary>
    /// Lowercase property names let the default case-sensitive JsonSerializer mapping match the
    /// JSON keys kind and details exactly.
    /// </summary>
    class ServerMessage
    {
        public string kind { get; set; }
        public string details { get; set; }
    }

    public class DepInstallerEvent : EventArgs
    {
        public DepInstallerEvent(DepInstallerEventType eventType, string message)
        {
            EventType = eventType;
            Message = message;
        }

        public DepInstallerEventType EventType { get; private set; }

        public string Message { get; private set; }
    }

    public class DepInstallController
    {
        /// <summary>
        /// Win32 error code checked in StartHelper's catch to detect that the user declined the
        /// elevation prompt.
        /// </summary>
        protected const int ERROR_USER_CANCELLED = 1223;
        protected const int CONNECT_TIMEOUT_SECONDS = 60;

        public delegate void CustomEventHandler(object sender, DepInstallerEvent args);
        public event EventHandler<DepInstallerEvent> InstallerEvent;

        protected Process proc;

        /// <summary>
        /// Unknown kinds throw, which ends Start's receive loop with an exception. Welcome never
        /// reaches here because Start handles it first.
        /// </summary>
        protected DepInstallerEventType EventTypeFromString(string type)
        {
            switch (type) {
                case "InstallationStarted":
                    return DepInstallerEventType.StartedPkgInstall;
                case "InstallationCompleted":
                    return DepInstallerEventType.FinishedPkgInstall;
                case "InstallationFailed":
                    return DepInstallerEventType.FailedPkgInstall;
                case "Complete":
                    return DepInstallerEventType.Finished;
                case "CompleteNeedsReboot":
                    return DepInstallerEventType.FinishedNeedsReboot;
                default:
                    throw new System.Exception("Invalid event type: " + type);
            }
        }

        // Returns the log directory that will be passed to the server app
        protected string StartHelper()
        {
            try
            {
                // The defaults assume an unpackaged install: logs go under local app data, and the
                // helper sits next to the current process's main module.
                string local_app_data = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                string log_dir = local_app_data + @"\Garderix";
                string helper_path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\liquid_support_installer.exe";

                try
                {
                    // When ApplicationData.Current is available, both paths switch to the package
                    // cache folder and the WindowsApps alias. Without package identity this
                    // property can throw, and the catch below then keeps the unpackaged defaults.
                    Windows.Storage.ApplicationData appDataContainer = Windows.Storage.ApplicationData.Current;
                    if (appDataContainer != null)
                    {
                        Logger.InfoMessage($"Acquired APPX data folder: {appDataContainer}");
                        log_dir = appDataContainer.LocalCacheFolder.Path + @"\Local\Garderix";

                        helper_path = local_app_data + @"\microsoft\windowsapps\Garderix.LiquidSupportInstaller.exe";
                    }
                    else
                    {
                        Logger.InfoMessage("No APPX detected, assuming helper is alongside app");
                    }
                }
                catch
                {
                    Logger.ErrorMessage("Exception acquiring APPX data location, assuming non-APPX");
                }

                Logger.InfoMessage("Attempting to launch " + helper_path + " with arg: " + log_dir);

                ProcessStartInfo startInfo = new ProcessStartInfo();
                // Shell execution lets the OS handle the launch, including any elevation prompt. A
                // refusal comes back as a Win32Exception carrying ERROR_USER_CANCELLED.
                startInfo.UseShellExecute = true;
                startInfo.FileName = helper_path;
                startInfo.ArgumentList.Add(log_dir);

                proc = new Process();
                proc.StartInfo = startInfo;
                proc.Start();                

                return log_dir;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // UserCancelled is raised before the exception is rethrown, so listeners learn the
                // reason while Start's caller still sees the failure.
                if (ex.NativeErrorCode == ERROR_USER_CANCELLED)
                {
                    this.InstallerEvent?.Invoke(this, new DepInstallerEvent(DepInstallerEventType.UserCancelled, "User cancelled elevation prompt"));
                }
                
                Logger.ErrorMessage("Failed to launch support installer: " + ex.Message);
                throw;
            }
        }

        public async Task<TcpClient> ConnectToHelper(string hostUri, int portNumber)
        {
            var duration = TimeSpan.FromSeconds(CONNECT_TIMEOUT_SECONDS);
            // This source completes when the timeout token fires. That gives Task.WhenAny
            // something to race against ConnectAsync, which itself takes no token.
            var cancellationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                using (var cts = new CancellationTokenSource(duration))
                {
                    TcpClient client = new TcpClient();

                    var connectTask = client.ConnectAsync(hostUri, portNumber);
                    using (cts.Token.Register(() => cancellationCompletionSource.TrySetResult(true)))
                    {
                       Logger.InfoMessage("Awaiting timeout or connection");
                        // If the timeout wins, the client is disposed to abandon the pending
                        // connect. Otherwise a faulted connect has its inner exception rethrown,
                        // so the catches below see SocketException rather than AggregateException.
                        if (connectTask != await Task.WhenAny(connectTask, cancellationCompletionSource.Task))
                        {
                            // end connection
                            client.Dispose();
                            throw new OperationCanceledException(cts.Token);
                        }

                        Logger.InfoMessage("Client connected, ready");
                        if (connectTask.Exception?.InnerException != null)
                        {
                            client.Dispose();
                            throw connectTask.Exception.InnerException;
                        }
                    }

                    return client;
                }
            }
            catch (OperationCanceledException ex)
            {
                Logger.ErrorMessage($"Timed out connecting to installer helper: {ex}");
            }
            catch (SocketException ex)
            {
                Logger.ErrorMessage($"Socket Exception while connecting to installer helper: {ex}");
            }
            catch (Exception ex)
            {
                Logger.ErrorMessage($"Failed to connect to installer helper: {ex}");
            }

            // Every failure is logged and collapses to null, so callers must test the result
            // rather than catch.
            return null;
        }

        public async Task Start()
        {
            string log_dir = StartHelper();

            // connect to helper

            Logger.InfoMessage("Connecting to helper..");

            string hostUri = "localhost";
            // Fixed local port the helper is expected to listen on. The timeout is the stream read
            // timeout in milliseconds.
            int portNumber = 44554;
            int timeout = 5000;

            using (TcpClient client = await ConnectToHelper(hostUri, portNumber))
            {
                if (client == null)
                {
                    Logger.ErrorMessage("Failed to connect to helper, stopping helper & bailing");
                    // The helper is killed only if it was started and is still running, so it is
                    // not left waiting for a client that has given up.
                    if (proc != null && !proc.HasExited)
                    {
                        proc.Kill();
                    }

                    this.InstallerEvent?.Invoke(this, new DepInstallerEvent(DepInstallerEventType.FailedToConnectToHelper, "Failed to connect to installer helper"));
                    return;
                }

                using (NetworkStream stream = client.GetStream())
                {
                    Logger.InfoMessage("Connected to helper");

                    stream.ReadTimeout = timeout;
                    bool running = true;
                    // The loop stops only on a Finished event. Any read or parse failure throws
                    // out of Start, and the using blocks dispose the stream and client.
                    while (running)
                    {
                        var message = await this.ReadMessage(stream);

                        if (message.kind == "Welcome")
                        {
                            ServerMessage ready = new ServerMessage();
                            ready.kind = "Ready";
                            // Ready hands back the same log directory that was passed to the
                            // helper on its command line.
                            ready.details = log_dir;
                            await this.SendMessage(stream, ready);

                            Logger.InfoMessage("Told helper we're ready for install with log_dir: " + log_dir);
                            this.InstallerEvent?.Invoke(this, new DepInstallerEvent(DepInstallerEventType.Started, "Starting"));
                        }
                        else
                        {
                            var eventType = this.EventTypeFromString(message.kind);
                            this.InstallerEvent?.Invoke(this, new DepInstallerEvent(eventType, message.details));
                            
                            if (eventType == DepInstallerEventType.Finished)
                            {
                                Logger.InfoMessage("Done installing!");
                                running = false;
                            }
                        }
                    }
                }
            }
        }        

        private async Task<ServerMessage> ReadMessage(NetworkStream stream)
        {
            // Frame header: two length bytes in this machine's byte order via BitConverter,
            // followed by that many UTF-8 JSON bytes. For example, 0x1A 0x00 on a little-endian
            // machine means a 26-byte body.
            var lenBytes = new byte[2];
            var read = await stream.ReadAtLeastAsync(lenBytes, 2, throwOnEndOfStream: false);
            ushort size = BitConverter.ToUInt16(lenBytes);

            // Check no error occurred
            if (size == 0 || read != 2)
            {
                Console.WriteLine("Invalid data len");
                throw new System.Exception("Invalid data length");
            }

            byte[] buffer = new byte[size];
            // ReadExactlyAsync waits for the full body, so a message split across TCP segments is
            // reassembled before parsing.
            await stream.ReadExactlyAsync(buffer, 0, size);

            return JsonSerializer.Deserialize<ServerMessage>(buffer);
        }

        private async Task SendMessage(NetworkStream stream, ServerMessage message)
        {
            byte[] jsonUtf8Bytes = JsonSerializer.SerializeToUtf8Bytes(message);

            // The length must fit the two-byte header, so payloads over 65535 bytes are refused
            // before anything is written.
            if (jsonUtf8Bytes.Length > UInt16.MaxValue)
            {
                throw new System.Exception("Payload too large");
            }

            byte[] len = BitConverter.GetBytes((ushort)jsonUtf8Bytes.Length);
            // Header then body, in that order, matching the framing ReadMessage expects on the
            // other side.
            await stream.WriteAsync(len);
            await stream.WriteAsync(jsonUtf8Bytes);
        }        
    }
}
