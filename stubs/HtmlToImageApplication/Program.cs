// Stand-in for HtmlToImageApplication.exe, the page renderer that BL's Do_Html2Picture starts
// beside BL.dll. The original is not part of this repository; this plain replacement takes the
// arguments Do_Html2Picture builds and lets Debian's headless Chromium (/usr/bin/chromium) take
// the screenshot.
//
//   HtmlToImageApplication.exe <output file> <url> <yes|no> <timeout sec>
//       [-b <width> <height>] [-t <wait sec>] [-a "<user>" "<password>"]
//       [-p "<proxy address> <proxy port>" ["<proxy user>" "<proxy password>"]]
//
// The picture is written as PNG. Exit codes: 0 picture written, 1 error, 2 timed out. On error
// or time out the output file is removed, as Do_Html2Picture judges the result only by whether
// that file exists. With "no" a time out is no error: Chromium stops loading and the part of
// the page that has loaded is pictured (as the older in-process FormWebBrowser went on).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace HtmlToImageApplication
{
    internal static class Program
    {
        const string ChromiumPath = "/usr/bin/chromium";
        const int ExitOk = 0;
        const int ExitError = 1;
        const int ExitTimedOut = 2;

        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: HtmlToImageApplication <output file> <url> <yes|no> <timeout sec> [-b width height] [-t wait sec] [-a user password] [-p \"address port\" [user password]]");
                return ExitError;
            }
            string destination = args[0];
            try
            {
                string url = args[1];
                // args[2] says whether a time out counts as an error ("yes") or the page is
                // pictured as far as it has loaded ("no").
                bool timeoutError = args[2] != "no";
                int timeoutSec = Int32.Parse(args[3]);
                // Without -b the page gets 1024x768, the size FormWebBrowser (the older renderer) used.
                int width = 1024, height = 768, waitSec = 0;
                string user = null, password = null, proxy = null;
                for (int i = 4; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-b":
                            width = Int32.Parse(args[++i]);
                            height = Int32.Parse(args[++i]);
                            break;
                        case "-t":
                            waitSec = Int32.Parse(args[++i]);
                            break;
                        case "-a":
                            user = args[++i];
                            password = args[++i];
                            break;
                        case "-p":
                            var parts = args[++i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            proxy = parts.Length > 1 ? parts[0] + ":" + parts[1] : parts[0];
                            // Proxy credentials may follow; Chromium takes none on its command line.
                            if (i + 2 < args.Length && !args[i + 1].StartsWith("-"))
                            {
                                i += 2;
                                Console.Error.WriteLine("proxy credentials are not passed to chromium");
                            }
                            break;
                        default:
                            throw new ArgumentException("unknown argument: " + args[i]);
                    }
                }
                string target = user != null ? AddCredentials(new Uri(url), user, password) : url;
                return Render(target, url, destination, timeoutError, timeoutSec, width, height, waitSec, proxy);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                DeleteOutput(destination);
                return ExitError;
            }
        }

        static string AddCredentials(Uri uri, string user, string password)
        {
            if (uri.IsFile)
                return uri.OriginalString;
            return uri.Scheme + "://" + Uri.EscapeDataString(user) + ":" + Uri.EscapeDataString(password ?? "") + "@"
                + uri.Authority + uri.PathAndQuery + uri.Fragment;
        }

        static int Render(string target, string url, string destination, bool timeoutError, int timeoutSec, int width, int height, int waitSec, string proxy)
        {
            // Chromium picks the picture format by the extension, so it writes into its own
            // temporary folder and the picture is copied to the output file afterwards.
            string profileDir = Path.Combine(Path.GetTempPath(), "htmltoimage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(profileDir);
            string screenshot = Path.Combine(profileDir, "screenshot.png");
            var arguments = new StringBuilder("--headless --no-sandbox --disable-gpu --disable-quic --no-first-run"
                + " --disable-background-networking --disable-component-update --disable-sync");
            arguments.AppendFormat(" --user-data-dir=\"{0}\" --window-size={1},{2} --screenshot=\"{3}\"", profileDir, width, height, screenshot);
            if (waitSec > 0)
                arguments.AppendFormat(" --virtual-time-budget={0}", waitSec * 1000);
            // Chromium stops loading at its --timeout and still takes the screenshot. It stops
            // 2 s early (at least 1 s in), so the picture is written before Do_Html2Picture ends
            // this process at the same time out.
            if (!timeoutError)
                arguments.AppendFormat(" --timeout={0}", Math.Max(1, timeoutSec - 2) * 1000);
            if (proxy != null)
                arguments.AppendFormat(" --proxy-server=\"{0}\"", proxy);
            arguments.AppendFormat(" \"{0}\"", target);

            var startInfo = new ProcessStartInfo(ChromiumPath, arguments.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var log = new StringBuilder();
            try
            {
                using (var chromium = new Process { StartInfo = startInfo })
                {
                    chromium.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine(e.Data); };
                    chromium.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine(e.Data); };
                    chromium.Start();
                    chromium.BeginOutputReadLine();
                    chromium.BeginErrorReadLine();
                    // The page gets the time out to load and the wait time after it.
                    if (!chromium.WaitForExit((timeoutSec + waitSec) * 1000))
                    {
                        chromium.Kill();
                        chromium.WaitForExit();
                        Console.Error.WriteLine("time out occurred getting image of url: " + url);
                        DeleteOutput(destination);
                        return ExitTimedOut;
                    }
                    chromium.WaitForExit();
                }
                // Chromium also exits with 0 when it wrote no picture.
                if (!File.Exists(screenshot))
                {
                    Console.Error.Write(log.ToString());
                    Console.Error.WriteLine("chromium made no picture of url: " + url);
                    DeleteOutput(destination);
                    return ExitError;
                }
                File.Copy(screenshot, destination, true);
                return ExitOk;
            }
            finally
            {
                try { Directory.Delete(profileDir, true); }
                catch (IOException) { }
            }
        }

        static void DeleteOutput(string destination)
        {
            if (File.Exists(destination))
                File.Delete(destination);
        }
    }
}
