using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Platform.Storage;

namespace IxreVia.FacesTray.Windows;

/// <summary>
/// A small dialog that asks for a folder path: a text box plus a Browse button that
/// opens the OS folder picker, so you can both type a path and pick one.
/// OK returns the path, Cancel returns null.
/// </summary>
internal sealed class FolderPromptWindow : Window
{
    private readonly TaskCompletionSource<string?> _result = new();
    private readonly TextBox _path = new();

    public FolderPromptWindow(string title, string prompt, string? initial)
    {
        Dialogs.DressAsDialog(this, title, 560);

        _path.Text = initial ?? "";
        _path.PlaceholderText = "Full path to the folder";

        var browse = new Button { Content = "Browse…" };
        browse.Click += async (_, _) => await BrowseAsync();

        var ok = new Button { Content = "OK" };
        ok.IsDefault = true;
        ok.Click += (_, _) => Finish(_path.Text);

        var cancel = new Button { Content = "Cancel" };
        cancel.IsCancel = true;
        cancel.Click += (_, _) => Finish(null);

        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        row.Children.Add(_path);
        Grid.SetColumn(browse, 1);
        row.Children.Add(browse);

        Content = Brand.Page(
            Brand.Header(title, null),
            Brand.Card(title, Dialogs.Muted(prompt), row),
            Dialogs.ButtonRow(ok, cancel));

        // Closing the window any other way (the title-bar X) counts as Cancel.
        Closed += (_, _) => _result.TrySetResult(null);
    }

    /// <summary>Shows the dialog and resolves with the path, or null if cancelled.</summary>
    public Task<string?> ShowAndWaitAsync()
    {
        // Shown without a modal owner. The caller waits on the task instead of on the window.
        Show();
        Activate();
        return _result.Task;
    }

    /// <summary>Opens the OS folder picker, pre-pointed at the text box's current folder
    /// when it holds a path that exists.</summary>
    private async Task BrowseAsync()
    {
        IStorageFolder? start = null;
        var current = _path.Text;
        // Only suggest a start folder that exists, otherwise the picker opens at its default
        // location.
        if (!string.IsNullOrWhiteSpace(current) && Directory.Exists(current))
            start = await StorageProvider.TryGetFolderFromPathAsync(current);

        var picked = await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Title,
            AllowMultiple = false,
            SuggestedStartLocation = start
        });

        // An empty list means the picker was cancelled, and a folder with no local path is skipped
        // too. In both cases the typed text stays as it was.
        if (picked.Count > 0 && picked[0].TryGetLocalPath() is { Length: > 0 } local)
            _path.Text = local;
    }

    private void Finish(string? value)
    {
        // Set the result before closing, because Close raises Closed, whose TrySetResult(null) is
        // then ignored. Whitespace-only text counts as cancel; anything else is returned trimmed.
        _result.TrySetResult(string.IsNullOrWhiteSpace(value) ? null : value.Trim());
        Close();
    }
}
