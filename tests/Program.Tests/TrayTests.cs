using IxreVia.FacesTray.Tray;

namespace Program.Tests;

public class TrayTests
{
    [Fact]
    public async Task SecondInstanceSignalReachesTheFirst()
    {
        var shown = new TaskCompletionSource();
        using (ShowSettingsSignal.Listen(() => shown.TrySetResult()))
        {
            await Task.Run(ShowSettingsSignal.Send);
            await shown.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
