/*
 * Runs the built program end to end and checks what it prints and which files it writes. Each test
 * builds its own client install under a temporary folder, using Version for version folders and
 * ShipSound for the sound file. Run then starts the program there, requires exit code 0 and
 * returns standard output for the assertions. Dispose removes the folder afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Runs the built Program.exe under mono as a user does: in a fresh temporary working folder,
// with the stand-ins in stubs/ first on PATH. The game client's install is laid out there as
// folders named exactly like the Windows paths in src/Module1.cs.
public class ProgramTests : IDisposable
{
    const string MachineVersions = @"C:\Program Files (x86)\Roblox\Versions";
    /// <summary>
    /// Includes the current user's name, so the per-user folder name differs from one account to
    /// the next.
    /// </summary>
    static readonly string UserVersions = @"C:\Users\" + Environment.UserName + @"\AppData\Local\Roblox\Versions\";
    /// <summary>
    /// On Unix the backslashes are ordinary characters, so this is one file name inside a version
    /// folder.
    /// </summary>
    const string Sound = @"content\sounds\ouch.ogg";

    /// <summary>
    /// Single throws if the test assembly has no metadata entry with this key, or more than one.
    /// </summary>
    static string Metadata(string key) =>
        typeof(ProgramTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value!;

    static readonly string ProgramDir = Metadata("ProgramDir");

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own empty folder.
    /// </summary>
    readonly string work = Directory.CreateTempSubdirectory("program-").FullName;

    public void Dispose() => Directory.Delete(work, true);

    /// <summary>
    /// Puts the sound file in the program's working folder and returns its bytes as the content
    /// each test expects.
    /// </summary>
    byte[] ShipSound()
    {
        File.Copy(Path.Combine(ProgramDir, "ouch.ogg"), Path.Combine(work, "ouch.ogg"));
        return File.ReadAllBytes(Path.Combine(work, "ouch.ogg"));
    }

    string Version(string versions, string name)
    {
        string folder = Path.Combine(work, versions, name);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "RobloxPlayerLauncher.exe"), "");
        return folder;
    }

    string Run()
    {
        var start = new ProcessStartInfo("mono", $"\"{Path.Combine(ProgramDir, "Program.exe")}\"")
        {
            WorkingDirectory = work,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // Puts the stubs folder ahead of the inherited PATH so its commands are found first, using
        // ':' as the Unix separator.
        start.Environment["PATH"] = Path.Combine(Metadata("Root"), "stubs") + ":" + start.Environment["PATH"];
        using var program = Process.Start(start)!;
        // Standard output is read to the end before waiting, so a full pipe cannot block the child
        // process.
        string output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        Assert.True(program.ExitCode == 0, output + program.StandardError.ReadToEnd());
        return output;
    }

    [Fact]
    public void ClosesRunningGameClient()
    {
        string client = Path.Combine(work, "RobloxPlayerBeta.exe");
        // A copy of sleep under the client's file name gives a process by that name that lasts 60
        // seconds.
        File.Copy("/bin/sleep", client);
        using var running = Process.Start(client, "60");
        try
        {
            Run();
            Assert.True(running.WaitForExit(2000), "the game client is still running");
        }
        finally
        {
            // Ends the sleeper even if an assertion failed, so it cannot outlive the test.
            running.Kill();
        }
    }

    [Fact]
    public void WithoutVersionsFolderSaysSoAndFinishes()
    {
        string output = Run();
        int missing = output.IndexOf("folder does not exist.");
        Assert.True(missing >= 0, output);
        // "Done." has to come after the missing-folder message, not merely appear somewhere in the
        // output.
        Assert.True(output.IndexOf("Done.") > missing, output);
    }

    [Fact]
    public void ReplacesSoundInEveryMachineWideVersion()
    {
        byte[] shipped = ShipSound();
        string old = Version(MachineVersions, "version-old");
        string fresh = Version(MachineVersions, "version-new");
        // The old version holds different content, so its check proves an overwrite; the new one
        // has no file, so its check proves creation.
        File.WriteAllText(Path.Combine(old, Sound), "old sound");

        string output = Run();

        Assert.Equal(shipped, File.ReadAllBytes(Path.Combine(old, Sound)));
        Assert.Equal(shipped, File.ReadAllBytes(Path.Combine(fresh, Sound)));
        Assert.EndsWith("Done.", output.TrimEnd());
    }

    [Fact]
    public void UsesPerUserVersionsOnlyWithoutMachineWideOnes()
    {
        byte[] shipped = ShipSound();
        string user = Version(UserVersions, "version-user");
        Run();
        Assert.Equal(shipped, File.ReadAllBytes(Path.Combine(user, Sound)));

        // With the per-user copy deleted, its absence after the second run shows that only the
        // machine-wide version was written.
        File.Delete(Path.Combine(user, Sound));
        string machine = Version(MachineVersions, "version-machine");
        Run();
        Assert.Equal(shipped, File.ReadAllBytes(Path.Combine(machine, Sound)));
        Assert.False(File.Exists(Path.Combine(user, Sound)), "the per-user version was changed too");
    }

    [Fact]
    public void FailedCopyAsksForAdministrator()
    {
        // The sound is never shipped here, so the copy fails.
        Version(MachineVersions, "version-1");
        Assert.Contains("Please run as administrator.", Run());
    }
}
