using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using IxreVia.FacesTray.Services;
using IxreVia.FacesTray.Tray;
using IxreVia.FacesTray.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace IxreVia.FacesTray;

/// <summary>
/// Holds the provider and tray shell for the process lifetime.
/// </summary>
public sealed class App : Avalonia.Application
{
    ServiceProvider? _services;
    TrayShell? _tray;

    public override void Initialize()
    {
        // Own accent and a fixed dark palette: blue accent, panels that sit on the dark window.
        Styles.Add(new FluentTheme
        {
            // Own the dark palette outright so the window stays dark regardless of the OS setting.
            Palettes =
            {
                [ThemeVariant.Dark] = new ColorPaletteResources
                {
                    Accent = Brand.Blue,
                    RegionColor = Brand.Bg,
                    ChromeMediumLow = Brand.Surface2,
                },
            },
        });
        // The palette above is set only for the Dark variant, so the app must request Dark for it
        // to apply.
        RequestedThemeVariant = ThemeVariant.Dark;
    }

    public override void OnFrameworkInitializationCompleted()
    {
        _services = Program.BuildServices();
        _tray = new TrayShell(this, _services);
        _tray.Start();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            lifetime.Exit += (_, _) =>
            {
                // Tray first: it was built from the provider, so its services must still be alive
                // while it shuts down.
                _tray.Dispose();
                _services.Dispose();
            };

        base.OnFrameworkInitializationCompleted();
    }
}
