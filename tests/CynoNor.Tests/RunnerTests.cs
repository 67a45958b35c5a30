/*
 * Covers the two ways the developer tools get started, and the case where they already run. The
 * executable runner starts a shell script that writes its arguments to a file. The local tool
 * runner starts a test tool package restored from a folder source, and an environment variable
 * tells the tool where to write. Both tests compare what was written with Args. The lock test
 * holds the single-instance lock itself and listens on the options' pipe, then checks that
 * activation sends the arguments there and never calls the runner.
 */
using System.Diagnostics;
using System.Reflection;
using Avalonia.Headless.XUnit;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Protocol;
using Xunit;
using static CynoNor.Tests.DiagnosticsHelpers;

namespace CynoNor.Tests;

/// <summary>
/// Starting the developer tools: the runners, each on a small tool of the tests' own that writes
/// the arguments it got to a file, and the single-instance lock that tells the tools already run.
/// </summary>
public class RunnerTests
{
    /// <summary>
    /// The recorded arguments come back without the trailing space, so the asserts compare against
    /// Args.Trim().
    /// </summary>
    private const string Args = "--connect --session-id s1 --named-pipe p1 ";

    [Fact]
    public async Task Executable_path_runner_starts_the_executable_with_the_arguments()
    {
        var folder = Directory.CreateTempSubdirectory("cynonor-runner-").FullName;
        var tool = Path.Combine(folder, "tool");
        // "$@" passes every argument, and echo writes them space-separated into folder/args,
        // ending with the newline that the assert expects.
        await File.WriteAllTextAsync(tool, $"#!/bin/sh\necho \"$@\" > {folder}/args\n");
        // Owner read, write and execute so the script can run directly; SetUnixFileMode works only
        // on Unix-like systems.
        File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

        await new ExecutablePathDeveloperToolsRunner(tool, true).RunAsync(Args, CancellationToken.None);

        Assert.Equal(Args.Trim() + "\n", await File.ReadAllTextAsync(Path.Combine(folder, "args")));
    }

    [Fact]
    public async Task Local_tool_runner_runs_the_tool_of_the_manifest_beside_the_app_with_the_arguments()
    {
        // The tool's package is restored into a packages folder of this run, from its own folder only.
        var folder = Directory.CreateTempSubdirectory("cynonor-runner-").FullName;
        // The package folder comes from an AssemblyMetadata entry on the test assembly; Single
        // throws if the entry is missing or repeated.
        var package = typeof(RunnerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "RunnerToolPackage").Value;
        // <clear /> removes every other source, so the restore finds the package only in that
        // folder.
        await File.WriteAllTextAsync(Path.Combine(folder, "nuget.config"),
            $"<configuration><packageSources><clear /><add key=\"tool\" value=\"{package}\" /></packageSources></configuration>");
        // The manifest goes into AppContext.BaseDirectory, the folder the tests run from.
        await File.WriteAllTextAsync(Path.Combine(AppContext.BaseDirectory, "dotnet-tools.json"),
            """{"version":1,"isRoot":true,"tools":{"cynonor.tests.runnertool":{"version":"1.0.0","commands":["cynonor-test-tool"]}}}""");
        // Set on this process, so the restore and the runner's child process inherit both
        // variables; packages land in this run's temporary folder.
        Environment.SetEnvironmentVariable("NUGET_PACKAGES", Path.Combine(folder, "packages"));
        Environment.SetEnvironmentVariable("CYNONOR_TEST_TOOL_OUT", Path.Combine(folder, "args"));
        // Runs in the base directory so it finds the manifest written above; its exit code is not
        // checked.
        using (var restore = Process.Start(new ProcessStartInfo("dotnet", ["tool", "restore", "--configfile", Path.Combine(folder, "nuget.config")])
               { WorkingDirectory = AppContext.BaseDirectory })!)
            await restore.WaitForExitAsync();

        await new DotNetLocalToolDeveloperToolsRunner("cynonor-test-tool", true).RunAsync(Args, CancellationToken.None);

        Assert.Equal(Args.Trim(), await File.ReadAllTextAsync(Path.Combine(folder, "args")));
    }

    /// <summary>
    /// Runs in the headless Avalonia app because Manager builds its factory from
    /// Application.Current.
    /// </summary>
    [AvaloniaFact]
    public async Task Tools_holding_the_single_instance_lock_are_not_started_again_and_get_the_arguments()
    {
        var environment = new ApplicationEnvironment { UserDataFolder = Directory.CreateTempSubdirectory("cynonor-diag-").FullName };
        // The test takes the lock itself, standing in for tools that are already running;
        // disposing releases it.
        using var running = new SingleInstanceLock(environment).TryTakeLock();
        var options = new DiagnosticsConnectionManagerOptions { PipeName = PipeName() };
        // Listens on the pipe named in the options, where the manager sends arguments to the lock
        // holder.
        var nextActivation = ListenForActivations(options.PipeName, out var listening);
        using var _ = listening;
        var runner = new RecordingRunner();
        await using var manager = Manager(options: options, environment: environment);

        // The protocol gets a different pipe name; the assertion checks only the first argument
        // that arrives over the options' pipe.
        await manager.ActivateAsync(new NamedPipeDeveloperToolsProtocol(PipeName()), runner, CancellationToken.None);

        Assert.Equal("--connect", (await nextActivation())[0]);
        // The runner was never called.
        Assert.Empty(runner.Runs);
    }
}
