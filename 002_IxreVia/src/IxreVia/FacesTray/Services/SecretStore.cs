using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;

namespace IxreVia.FacesTray.Services;

/// <summary>
/// Keeps small secrets in the current user's own protection: DPAPI on Windows and the Keychain on macOS.
/// A secret that cannot be read back is reported as absent rather than as an error.
/// </summary>
internal static class SecretStore
{
    private const string KeychainService = "TalneRo";
    private const string SecurityTool = "/usr/bin/security";

    public static byte[]? Load(string file)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // A missing file reads as absent. CurrentUser scope means only the same Windows
                // user can unprotect it.
                return File.Exists(file) ? ProtectedData.Unprotect(File.ReadAllBytes(file), null, DataProtectionScope.CurrentUser) : null;
            }

            // The Keychain entry is keyed by the service and by the file path as the account; -w
            // prints only the password.
            var (exit, output) = Security(null, "find-generic-password", "-s", KeychainService, "-a", file, "-w");
            // Any nonzero exit, including not found or the -1 of a timeout, reads as absent.
            if (exit != 0)
            {
 return null;
}

            var text = output.Trim();
            // Held as base64 text; empty output reads as absent.
            return text.Length == 0 ? null : Convert.FromBase64String(text);
        }
        catch (Exception exception) when (exception is IOException or CryptographicException or UnauthorizedAccessException or FormatException or Win32Exception)
        {
            return null;
        }
    }

    public static bool Save(string file, byte[] secret)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                var protected_ = ProtectedData.Protect(secret, null, DataProtectionScope.CurrentUser);
                // Written to a temporary file and then moved over, so a failed write never leaves
                // a partial session file in place.
                var temp = file + ".tmp";
                File.WriteAllBytes(temp, protected_);
                File.Move(temp, file, overwrite: true);
                return true;
            }

            // The secret goes over standard input rather than as an argument, or it would be on the command line.
            var (exit, _) = Security(
                $"add-generic-password -U -s {Quote(KeychainService)} -a {Quote(file)} -w {Convert.ToBase64String(secret)}\n",
                "-i");
            return exit == 0;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or CryptographicException or Win32Exception)
        {
            return false;
        }
    }

    public static void Delete(string file)
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                File.Delete(file);
            }
            else
            {
 // The exit code is ignored: a missing entry is not an error here.
 Security(null, "delete-generic-password", "-s", KeychainService, "-a", file);
}
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or Win32Exception)
        {
        }
    }

    // The tool reads its own command line the way a shell would, so the value is quoted for that as well.
    private static string Quote(string value) =>"\"" + value.Replace("\\", "\\\\", StringComparison.Ordinal).Replace("\"", "\\\"", StringComparison.Ordinal) + "\"";

    private static (int ExitCode, string Output) Security(string? input, params string[] arguments)
    {
        var start = new ProcessStartInfo(SecurityTool){RedirectStandardInput = true,RedirectStandardOutput = true,RedirectStandardError = true,UseShellExecute = false};

        foreach (var argument in arguments)
        {
            start.ArgumentList.Add(argument);
        }

        using var process = Process.Start(start)?? throw new IOException($"{SecurityTool} did not start.");
        if (input is not null)
        {
            process.StandardInput.Write(input);
        }

        // Closed even when there is no input, so that the tool sees end of input and can exit.
        process.StandardInput.Close();
        // Both outputs are drained while the tool runs so that a full pipe cannot stall it.
        var read = process.StandardOutput.ReadToEndAsync();
        _ = process.StandardError.ReadToEndAsync();
        // After 10 seconds the tool is killed and the call reports -1 with no output.
        if (!process.WaitForExit(TimeSpan.FromSeconds(10)))
        {
            process.Kill();
            return (-1, "");
        }

        return (process.ExitCode, read.Result);
    }
}
