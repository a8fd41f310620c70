using System.IO.Pipes;

namespace IxreVia.FacesTray.Tray;

/// <summary>
/// Tells the running instance to show its settings window. A named pipe per user carries it,
/// which works on every OS (named wait handles are Windows-only in .NET).
/// </summary>
internal static class ShowSettingsSignal
{
    private static string PipeName => "TalneRo.ShowSettings." + Environment.UserName;

    /// <summary>Signals the first instance; does nothing when none listens within a second.</summary>
    public static void Send()
    {
        try
        {
            using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
            pipe.Connect(1000);
            pipe.WriteByte(1);
        }
        catch (Exception e) when (e is TimeoutException or IOException)
        {
        }
    }

    /// <summary>Calls <paramref name="onSignal"/> for each signal, off the UI thread, until disposed.</summary>
    public static IDisposable Listen(Action onSignal)
    {
        var stop = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await using var pipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await pipe.WaitForConnectionAsync(stop.Token);
                    if (pipe.ReadByte() == 1)
                        onSignal();
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (IOException)
                {
                    await Task.Delay(500);
                }
            }
        });
        return new Listener(stop);
    }

    /// <summary>Stops the listening when disposed; disposing the token source alone would not cancel it.</summary>
    private sealed class Listener(CancellationTokenSource stop) : IDisposable
    {
        public void Dispose() => stop.Cancel();
    }
}
