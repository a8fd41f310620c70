using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using IxreVia.FacesTray.Tray;

namespace IxreVia.FacesTray.Windows;

/// <summary>
/// Small shared dialog helpers. Every window and dialog is a Faces dialog, so
/// it is given the Faces icon and the product title as it is created.
/// </summary>
internal static class Dialogs
{
    /// <summary>
    /// Used as the title whenever a caller passes null.
    /// </summary>
    private const string ProductName = "TalneRo";

    /// <summary>
    /// A corporate message panel with a single OK button, completing once it
    /// is answered or closed.
    /// </summary>
    public static Task ShowMessageAsync(string message, string? title = null)
    {
        // A single button answers true, and closing the window also yields true. The answer is
        // discarded.
        var window = new MessageWindow(title ?? ProductName, message, ("OK", true), null);
        return window.ShowAndWaitAsync();
    }

    /// <summary>
    /// A corporate yes/no panel in the IxreVia atmosphere; answers true for
    /// the first action, false for the second or on close.
    /// </summary>
    public static Task<bool> ConfirmAsync(string message, string yes, string no, string? title = null)
    {
        // Closing the window instead of choosing answers with no's value, false.
        var window = new MessageWindow(title ?? ProductName, message, (yes, true), (no, false));
        return window.ShowAndWaitAsync();
    }

    /// <summary>
    /// Gives a window the Faces title, icon and sizing of a native dialog.
    /// </summary>
    public static void DressAsDialog(Window window, string title, double width)
    {
        // Width is fixed and height follows the content, so a long message grows the window
        // downwards. Resizing is turned off.
        window.Title = title;
        window.Icon = TrayIconArt.Create();
        window.Width = width;
        window.SizeToContent = SizeToContent.Height;
        window.CanResize = false;
        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        window.ShowInTaskbar = false;
        Brand.Apply(window);
    }

    /// <summary>Secondary information: wrapped copy in the muted ink.</summary>
    public static TextBlock Muted(string text = "") => new()
    {
        Text = text,
        TextWrapping = TextWrapping.Wrap,
        Opacity = .65,
    };

    /// <summary>A short heading line at a step above the body copy.</summary>
    public static TextBlock Heading(string text) => new()
    {
        Text = text,
        TextWrapping = TextWrapping.Wrap,
        FontWeight = FontWeight.SemiBold,
    };

    /// <summary>Lays buttons out as a right-aligned dialog button row.</summary>
    public static StackPanel ButtonRow(params Button[] buttons)
    {
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 8,
            Margin = new Thickness(0, 12, 0, 0),
        };
        foreach (var button in buttons)
        {
            // Every button passed in is changed to a minimum width of 90 with centred content.
            button.MinWidth = 90;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            row.Children.Add(button);
        }

        return row;
    }

    /// <summary>
    /// A small corporate panel asking a question or showing a finding: answers
    /// true for the first button, false for the second.
    /// </summary>
    private sealed class MessageWindow : Window
    {
        /// <summary>
        /// Completed once only, since TrySetResult ignores any later answer.
        /// </summary>
        private readonly TaskCompletionSource<bool> _answer = new();
        private readonly bool _closeMeans;

        public MessageWindow(string title, string message, (string Label, bool Answer) first,
            (string Label, bool Answer)? second)
        {
            DressAsDialog(this, title, 440);
            Topmost = true;
            // This is what closing the window answers: the second button's answer when there is
            // one, otherwise the first's.
            _closeMeans = second?.Answer ?? first.Answer;

            // With two buttons, the second is both default and cancel, so Enter and Escape pick
            // it. With one, the first takes both roles.
            var firstButton = new Button { Content = first.Label, IsDefault = second is null };
            firstButton.Click += delegate { Finish(first.Answer); };
            var buttons = new System.Collections.Generic.List<Button> { firstButton };
            if (second is { } other)
            {
                var secondButton = new Button { Content = other.Label, IsDefault = true, IsCancel = true };
                secondButton.Click += delegate { Finish(other.Answer); };
                buttons.Add(secondButton);
            }
            else
            {
                firstButton.IsCancel = true;
            }

            Content = Brand.Page(
                new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
                ButtonRow(buttons.ToArray()));
            // This covers closing from the title bar. After a button click it does nothing,
            // because the answer is already set.
            Closed += delegate { _answer.TrySetResult(_closeMeans); };
        }

        public Task<bool> ShowAndWaitAsync()
        {
            // Shown non-modally, so callers await the task rather than a modal loop. Topmost and
            // Activate bring it to the front.
            Show();
            Activate();
            return _answer.Task;
        }

        private void Finish(bool value)
        {
            // The result is set before Close, so the Closed handler cannot replace the button's
            // answer with the close answer.
            _answer.TrySetResult(value);
            Close();
        }
    }
}
