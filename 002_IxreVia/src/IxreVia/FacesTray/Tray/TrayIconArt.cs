using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using IxreVia.FacesTray.Windows;

namespace IxreVia.FacesTray.Tray;

/// <summary>The app's icon: the faces mark, drawn as Brand draws it, for the tray and every window.</summary>
internal static class TrayIconArt
{
    private const int Size = 64;

    /// <summary>Renders the mark into a bitmap icon. Needs the running app's renderer.</summary>
    public static WindowIcon Create()
    {
        var mark = Brand.Mark(Size);
        mark.Measure(new Size(Size, Size));
        mark.Arrange(new Rect(0, 0, Size, Size));
        var bitmap = new RenderTargetBitmap(new PixelSize(Size, Size));
        bitmap.Render(mark);
        return new WindowIcon(bitmap);
    }
}
