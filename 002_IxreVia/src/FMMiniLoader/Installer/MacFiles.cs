using System.Diagnostics;

namespace FMMiniLoader.Installer;

/// <summary>What macOS says about the game's processes.</summary>
public static class MacFiles
{
    /// <summary>The executable paths of the running processes named as the game's ("fm").
    /// A process whose path cannot be read is left out.</summary>
    public static IEnumerable<string> RunningGameExecutables()
    {
        foreach (var process in Process.GetProcessesByName("fm"))
        {
            using (process)
            {
                string? path = null;
                try
                {
                    path = process.MainModule?.FileName;
                }
                catch (Exception)
                {
                    // Gone, or not ours to ask.
                }

                if (path is not null)
                {
                    yield return path;
                }
            }
        }
    }
}
