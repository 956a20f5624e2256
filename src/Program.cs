using MonoGame.Framework;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace MelneTia
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            AutoSplitterInfo autoInfo = AutoSplitterInfo.Instance;

            #region DEBUG

            if (!Directory.Exists("Logs"))
            {
                Directory.CreateDirectory("Logs");
            }

            if (File.Exists("Logs/consoleTrace.log"))
            {
                File.Delete("Logs/consoleTrace.log");
            }
            Trace.Listeners.Clear();
            if ((args.Length == 0) || (args.Length >= 1 && args[0] != "DECOMPILE_TEXTURES"))
            {
                TextWriterTraceListener twtl = new TextWriterTraceListener("Logs/consoleTrace.log");
                twtl.TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId;
                ConsoleTraceListener ctl = new ConsoleTraceListener(true);
                ctl.TraceOutputOptions = TraceOptions.DateTime;

                Trace.Listeners.Add(twtl);
                Trace.Listeners.Add(ctl);
                Trace.AutoFlush = true;
            }
            #endregion
            foreach (string str in args)
            {
                if (str == "DEBUG_MODE")
                {
                    HeroGame.DebugMode = true;
                }
                if (str == "HIDE_HUD")
                {
                    HeroGame.HideHUD = true;
                }
            }

            #region Error treatment
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionTrapper);
            #endregion

            using (var game = new HeroGame(args))
                game.Run();
        }
        static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        { 
            string messageToDisplay = "";
            string errorDetails = "";
            try
            {
            Exception ex = (Exception)e.ExceptionObject;
            Trace.WriteLine("Unhadled domain exception:");
            Trace.WriteLine(ex.Message);
            Trace.WriteLine("--------------");
            Trace.WriteLine(ex.ToString());
            errorDetails = ex.ToString();
            messageToDisplay = ex.Message;
            try
            {
                System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage();
                System.Net.Mail.SmtpClient smpt = new System.Net.Mail.SmtpClient("smtp.gmail.com");

                email.From = new System.Net.Mail.MailAddress("crash.reports@mail.example");
                email.To.Add("crash.reports@mail.example");
                email.Subject = "Error Lenda " + HeroGame.Version + " " + SteamManager.GetUserName();
                email.Body = ex.ToString();

                smpt.Port = 587;
                smpt.Credentials = new System.Net.NetworkCredential("crash.reports@mail.example", Environment.GetEnvironmentVariable("MELNETIA_CRASH_SMTP_PASSWORD"));
                smpt.EnableSsl = true;
                smpt.Send(email);
            }
            catch (Exception)
            {
                Trace.WriteLine("--------------");
            }
            }
            catch(Exception ex3)
            {
                Trace.WriteLine("Unhadled domain exception:");
                Trace.WriteLine(ex3.Message);
                Trace.WriteLine("--------------");
                Trace.WriteLine(ex3.ToString());
                errorDetails = ex3.ToString();
                messageToDisplay = ex3.Message;

            }
            if (File.Exists("Logs/consoleTrace.log"))
            {
                string fileDate = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                fileDate = fileDate.Replace('/', '-');
                fileDate = fileDate.Replace(':', '-');

                File.Copy("Logs/consoleTrace.log", "Logs/consoleTrace " + fileDate + ".log");
            }

            SteamManager.TurnOffAPI();
            MelneTia.Core.Controller.VibrateController(0);

            MessageBox(new IntPtr(0), messageToDisplay, "Um erro aconteceu:", 0);
        }
    }
#endif
}
