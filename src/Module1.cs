/*
 * Closes running Roblox processes and then replaces the ouch.ogg sound in every installed version
 * folder with a copy of ouch.ogg from the working directory. Main drives the steps in order, and
 * log and banner only format console output. The version folders are searched under Program Files
 * (x86) first, and the per-user AppData folder is searched only when that one is absent.
 */
namespace BetterRoblox
{
    using System;
    using System.Linq;
    using static global::System.Console;
    using global::Microsoft.VisualBasic;
    using global::Microsoft.VisualBasic.CompilerServices;
    using global::BetterRoblox.My;
    using global::System.IO;
    using global::System.Security.Cryptography;
    using global::System.Timers;
    using global::System.Threading;

    [StandardModule]
    sealed class Module1
    {
        /// <summary>
        /// Prints a white "[*] " prefix with a magenta star, then the text in magenta, which stays
        /// the console colour afterwards.
        /// </summary>
        public static void log(object text)
        {
            ForegroundColor = ConsoleColor.White;
            Write("[");
            ForegroundColor = ConsoleColor.Magenta;
            Write("*");
            ForegroundColor = ConsoleColor.White;
            Write("] ");
            ForegroundColor = ConsoleColor.Magenta;
            WriteLine(text);
        }

        /// <summary>
        /// Clears the console, prints the block-character banner, and ends with two blank lines.
        /// </summary>
        public static void banner()
        {
            Clear();
            WriteLine("██████╗  ██████╗ ██████╗ ██╗      ██████╗ ██╗  ██╗");
            WriteLine("██╔══██╗██╔═══██╗██╔══██╗██║     ██╔═══██╗╚██╗██╔╝");
            WriteLine("██████╔╝██║   ██║██████╔╝██║     ██║   ██║ ╚███╔╝ ");
            WriteLine("██╔══██╗██║   ██║██╔══██╗██║     ██║   ██║ ██╔██╗ ");
            WriteLine("██║  ██║╚██████╔╝██████╔╝███████╗╚██████╔╝██╔╝ ██╗");
            WriteLine("╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝ ╚═════╝ ╚═╝  ╚═╝");
            Write("\r\n\r\n");
        }

        [STAThread]
        public static void Main()
        {
            banner();
            log("Closing Roblox instances...");
            // Shell is called with Wait set to false, so both taskkill commands run without Main
            // waiting for them to finish.
            Interaction.Shell("cmd /c taskkill /im RobloxPlayerBeta.exe /f", AppWinStyle.MinimizedNoFocus, false, -1);
            Interaction.Shell("cmd /c taskkill /im RobloxPlayerLauncher.exe /f", AppWinStyle.MinimizedNoFocus, false, -1);
            // Gives the killed processes three seconds to end before their sound files are
            // touched.
            Thread.Sleep(3000);
            log("Fixing OOF sound.");
            try
            {
                // Only one branch runs, so if both install folders exist, only the Program Files
                // one is updated.
                if (Directory.Exists("C:\\Program Files (x86)\\Roblox\\Versions"))
                {
                    string[] files = Directory.GetFiles("C:\\Program Files (x86)\\Roblox\\Versions", "*.exe", SearchOption.AllDirectories);
                    foreach (string file in files)
                    {
                        // Removing the launcher's name from its full path leaves the version
                        // folder with its trailing backslash, e.g.
                        // "Versions\X\RobloxPlayerLauncher.exe" becomes "Versions\X\" and the
                        // target "Versions\X\content\sounds\ouch.ogg".
                        if (file.Contains("RobloxPlayerLauncher.exe"))
                        {
                            try
                            {
                                // The old file is removed because File.Copy without overwrite
                                // throws when the target exists, and a failed delete is ignored.
                                MyProject.Computer.FileSystem.DeleteFile(file.Replace("RobloxPlayerLauncher.exe", "") + "content\\sounds\\ouch.ogg");
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                ProjectData.ClearProjectError();
                            }
                            // A failed copy is not caught here, so it ends the loop and is
                            // reported by the outer handler.
                            File.Copy("ouch.ogg", file.Replace("RobloxPlayerLauncher.exe", "") + "content\\sounds\\ouch.ogg");
                        }
                    }
                }
                else if (Directory.Exists("C:\\Users\\" + Environment.UserName + "\\AppData\\Local\\Roblox\\Versions\\"))
                {
                    string[] files = Directory.GetFiles("C:\\Users\\" + Environment.UserName + "\\AppData\\Local\\Roblox\\Versions\\", "*.exe", SearchOption.AllDirectories);
                    foreach (string file in files)
                    {
                        if (file.Contains("RobloxPlayerLauncher.exe"))
                        {
                            try
                            {
                                MyProject.Computer.FileSystem.DeleteFile(file.Replace("RobloxPlayerLauncher.exe", "") + "content\\sounds\\ouch.ogg");
                            }
                            catch (Exception ex)
                            {
                                ProjectData.SetProjectError(ex);
                                ProjectData.ClearProjectError();
                            }
                            File.Copy("ouch.ogg", file.Replace("RobloxPlayerLauncher.exe", "") + "content\\sounds\\ouch.ogg");
                        }
                    }
                }
                else
                {
                    log("Roblox folder does not exist.");
                }
                log("Done.");
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message and an administrator hint, and the
                // remaining folders are skipped.
                ProjectData.SetProjectError(ex);
                log(ex.Message);
                log("Please run as administrator.");
                ProjectData.ClearProjectError();
            }
            // Keeps the last messages on screen for a second before Main returns.
            Thread.Sleep(1000);
        }
    }
}
