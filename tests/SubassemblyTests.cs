/*
 * Runs the example program under mono against a per-case copy of its build output, then checks
 * what the subassembly prints and whether its generated library is on disk. The constructor copies
 * the three files in, Start launches the process and gathers both streams, and Dispose removes the
 * folder again.
 */
using Xunit;

namespace Tests
{
  // Each case starts the example as its own process, since the subassembly's static constructor
  // runs once in a process, in a folder of its own holding a copy of the example's output.
  public class SubassemblyTests : System.IDisposable
  {
    const string Library = "9d554fe267c049e095222c796f640498_Proxy.dll";
    const string Template = "ProxyDllTemplate.tpl";
    /// <summary>
    /// Fixed past date used to make a file's last write time older than a freshly copied one.
    /// </summary>
    static readonly System.DateTime Old = new System.DateTime(2000, 1, 1);
    /// <summary>
    /// xUnit builds a new instance for each case, so each case gets its own random folder.
    /// </summary>
    readonly string _folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());

    public SubassemblyTests()
    {
      System.IO.Directory.CreateDirectory(_folder);
      foreach (var file in new[] { "Example.exe", "CH_DE_Schalenstein_V2020.dll", Template })
        System.IO.File.Copy(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, file), Path(file));
    }

    public void Dispose()
    {
      System.IO.Directory.Delete(_folder, true);
    }

    string Path(string file)
    {
      return System.IO.Path.Combine(_folder, file);
    }

    string Start(int exitCode, params string[] members)
    {
      var info = new System.Diagnostics.ProcessStartInfo("mono", "Example.exe " + string.Join(" ", members))
      {
        WorkingDirectory = _folder,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using (var process = System.Diagnostics.Process.Start(info))
      {
        // Reading stderr asynchronously while stdout is read synchronously keeps either pipe from
        // filling and blocking the child.
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        // The gathered output is the failure message, so a wrong exit code shows what the process
        // printed.
        Assert.True(exitCode == process.ExitCode, output);
        return output;
      }
    }

    [Fact]
    public void FirstUseBuildsTheLibraryAndForwardsEachMember()
    {
      var members = new[] { "Draw", "GetLogicalNames", "GetInputParameters", "GetOutputParameters" };
      var output = Start(0, members);
      foreach (var member in members)
        Assert.Contains(member + " 9d554fe267c049e095222c796f640498 13.0.613.0", output);
      Assert.True(System.IO.File.Exists(Path(Library)));
    }

    [Fact]
    public void LibraryIsRebuiltOnlyWhenOlderThanTheTemplate()
    {
      // A stale library dated before the copied template is expected to be rebuilt, so Draw still
      // prints.
      System.IO.File.WriteAllText(Path(Library), "stale");
      System.IO.File.SetLastWriteTime(Path(Library), Old);
      Assert.Contains("Draw 9d554fe267c049e095222c796f640498 13.0.613.0", Start(0, "Draw"));

      // With both files set to the same date the library is not older, so the edited template is
      // expected not to change the output.
      System.IO.File.WriteAllText(Path(Template), System.IO.File.ReadAllText(Path(Template)).Replace("%Version_Proxy%", "rebuilt"));
      System.IO.File.SetLastWriteTime(Path(Template), Old);
      System.IO.File.SetLastWriteTime(Path(Library), Old);
      Assert.Contains("Draw 9d554fe267c049e095222c796f640498 13.0.613.0", Start(0, "Draw"));

      // With no template, the existing library is expected to be used as it is.
      System.IO.File.Delete(Path(Template));
      Assert.Contains("Draw 9d554fe267c049e095222c796f640498 13.0.613.0", Start(0, "Draw"));
    }

    [Fact]
    public void FailedCompileFailsAndLeavesNoLibrary()
    {
      System.IO.File.WriteAllText(Path(Library), "stale");
      System.IO.File.SetLastWriteTime(Path(Library), Old);
      // An uncompilable template must end the process with exit code 1 and remove the old library.
      System.IO.File.WriteAllText(Path(Template), "not C#");
      Assert.Contains("Failed to compile assembly from source!", Start(1, "Draw"));
      Assert.False(System.IO.File.Exists(Path(Library)));
    }
  }
}
