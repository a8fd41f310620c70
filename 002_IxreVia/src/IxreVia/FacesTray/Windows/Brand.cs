/*
 * Builds the app's shared look in code: a fixed palette plus static factories that return
 * ready-made Avalonia controls for pages, headers, cards, plates, the mark, progress bars and
 * button rows. The factories build new controls on each call, so a result can sit in one parent
 * only, and only the palette colours are shared between windows. Page stacks content and hands it
 * to Backdrop, which layers glows and a tiled lattice behind it. Header composes Mark and Plate.
 * Apply sets a window's ground and ink to match.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Path = Avalonia.Controls.Shapes.Path;

namespace IxreVia.FacesTray.Windows;

/// <summary>
/// The IxreVia corporate surface: the shared palette, the page backdrop,
/// the header with its mark, and small styling helpers.
/// </summary>
internal static class Brand
{
    /// <summary>
    /// The palette every helper below draws from; brushes are made from these on demand rather than
    /// stored.
    /// </summary>
    public static readonly Color Bg = Color.Parse("#0B111E");
    public static readonly Color Surface = Color.Parse("#141C2E");
    public static readonly Color Surface2 = Color.Parse("#1A2336");
    public static readonly Color Surface3 = Color.Parse("#212C43");
    public static readonly Color Line = Color.Parse("#37455F");
    public static readonly Color LineSoft = Color.Parse("#2B3651");
    public static readonly Color Text = Color.Parse("#E9EEF7");
    public static readonly Color Text2 = Color.Parse("#9AA8BF");
    public static readonly Color Label = Color.Parse("#8095C9");
    public static readonly Color Blue = Color.Parse("#2E63E8");
    public static readonly Color BlueLight = Color.Parse("#5D8CFF");
    public static readonly Color Red = Color.Parse("#E23A31");
    public static readonly Color RedLight = Color.Parse("#FF5A50");
    public static readonly Color Gold = Color.Parse("#F0B429");

    /// <summary>
    /// A new brush each call, so no two controls share a brush instance.
    /// </summary>
    private static IBrush Brush(Color color) => new SolidColorBrush(color);

    /// <summary>Paints a window's surface to the corporate ground.</summary>
    public static void Apply(Window window)
    {
        window.Background = Brush(Bg);
        window.Foreground = Brush(Text);
    }

    /// <summary>
    /// Wraps page content in its atmosphere: lattice and light pools, with the
    /// content stacked in the foreground.
    /// </summary>
    public static Control Page(params Control[] children)
    {
        // Fixed page padding and gap between stacked children; every page built here gets the same
        // rhythm.
        var panel = new StackPanel
        {
            Margin = new Thickness(22, 18),
            Spacing = 12,
        };
        panel.Children.AddRange(children);
        // The stack becomes the top layer of the backdrop grid.
        return Backdrop(panel);
    }

    /// <summary>The lattice and light pools, around content.</summary>
    public static Control Backdrop(Control content)
    {
        // All children share the grid's single cell and paint in order, so the three glows come
        // first, the lattice over them, and the content last and topmost.
        return new Grid
        {
            Children =
            {
                Glow(Blue, 0.30, new RelativePoint(0.05, 0.0, RelativeUnit.Relative), 0.75),
                Glow(Red, 0.16, new RelativePoint(1.0, 1.0, RelativeUnit.Relative), 0.70),
                Glow(Blue, 0.13, new RelativePoint(1.0, 0.45, RelativeUnit.Relative), 0.45),
                new Border { Background = Lattice(), IsHitTestVisible = false },
                content,
            },
        };
    }

    /// <summary>
    /// Radial fade from the colour at the given opacity at the centre to fully transparent at the
    /// radius. Opacity is a 0 to 1 fraction scaled to the alpha byte: 0.30 gives (byte)76.5 = 76.
    /// Radius is relative to the box, so 0.75 reaches three quarters of the page's size.
    /// </summary>
    private static Border Glow(Color color, double opacity, RelativePoint centre, double radius)
    {
        // Hit testing is off so clicks pass through the glow to the content above.
        return new Border
        {
            IsHitTestVisible = false,
            Background = new RadialGradientBrush
            {
                Center = centre,
                GradientOrigin = centre,
                RadiusX = new RelativeScalar(radius, RelativeUnit.Relative),
                RadiusY = new RelativeScalar(radius, RelativeUnit.Relative),
                GradientStops =
                {
                    new GradientStop(Color.FromArgb((byte)(opacity * 255), color.R, color.G, color.B), 0),
                    new GradientStop(Color.FromArgb(0, color.R, color.G, color.B), 1),
                },
            },
        };
    }

    /// <summary>
    /// The faint hexagonal lattice, a two-column tessellation of stroked
    /// hexagons (width 51.96, height 90) so adjacent cells share their edges.
    /// Drawn once as a visual and tiled.
    /// </summary>
    private static IBrush Lattice()
    {
        // The tile spans one cell. The four corner hexagons hang partly outside it, centred at x 0
        // and 51.96 and at y 0 and 90, and ClipToBounds trims the overhang. Their halves meet the
        // next tile's halves along the edges.
        var cell = new Canvas { Width = 51.96, Height = 90, ClipToBounds = true };
        cell.Children.Add(Hex("M0 -30 L25.98 -15 L25.98 15 L0 30 L-25.98 15 L-25.98 -15 Z"));
        cell.Children.Add(Hex("M51.96 -30 L77.94 -15 L77.94 15 L51.96 30 L25.98 15 L25.98 -15 Z"));
        cell.Children.Add(Hex("M0 60 L25.98 75 L25.98 105 L0 120 L-25.98 105 L-25.98 75 Z"));
        cell.Children.Add(Hex("M51.96 60 L77.94 75 L77.94 105 L51.96 120 L25.98 105 L25.98 75 Z"));
        // The whole hexagon centred in the tile at (25.98, 45); 25.98 is half the tile width.
        cell.Children.Add(Hex("M25.98 15 L51.96 30 L51.96 60 L25.98 75 L0 60 L0 30 Z"));
        // Source and destination both cover exactly the 51.96 by 90 tile in absolute units, so it
        // repeats at 1:1 scale from the top-left with no stretching.
        return new VisualBrush
        {
            Visual = cell,
            TileMode = TileMode.Tile,
            Stretch = Stretch.None,
            AlignmentX = AlignmentX.Left,
            AlignmentY = AlignmentY.Top,
            SourceRect = new RelativeRect(0, 0, 51.96, 90, RelativeUnit.Absolute),
            DestinationRect = new RelativeRect(0, 0, 51.96, 90, RelativeUnit.Absolute),
        };
    }

    /// <summary>
    /// Thin BlueLight outlines at 10% opacity keep the lattice faint behind content.
    /// </summary>
    private static Path Hex(string data)
    {
        return new Path
        {
            Data = Geometry.Parse(data),
            Stroke = Brush(BlueLight),
            StrokeThickness = 1.15,
            Opacity = 0.1,
        };
    }

    /// <summary>
    /// The page header: the mark, a split wordmark, the FACES plate and an
    /// optional subtitle, over a rule fading from red to the soft line at 45%.
    /// </summary>
    public static Control Header(string? subtitle = null, Control? under = null)
    {
        // Three runs in one text block give the wordmark its three inks while keeping it a single
        // line of text.
        var word = new TextBlock
        {
            FontSize = 24,
            FontWeight = FontWeight.SemiBold,
            LetterSpacing = -1,
            VerticalAlignment = VerticalAlignment.Center,
            Inlines = new Avalonia.Controls.Documents.InlineCollection
            {
                new Avalonia.Controls.Documents.Run("FM") { Foreground = Brush(Text2) },
                new Avalonia.Controls.Documents.Run("Back") { Foreground = Brush(Text) },
                new Avalonia.Controls.Documents.Run("room") { Foreground = Brush(RedLight) },
            },
        };
        var top = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 9,
            Children = { word, Plate("FACES") },
        };
        // A null, empty or whitespace subtitle adds nothing, leaving just the wordmark and plate.
        if (!string.IsNullOrWhiteSpace(subtitle))
        {
            top.Children.Add(new TextBlock
            {
                Text = subtitle,
                FontSize = 14,
                Foreground = Brush(Text2),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            });
        }

        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Spacing = 2 };
        text.Children.Add(top);
        // The optional control goes on its own line below the wordmark row.
        if (under is not null)
        {
            text.Children.Add(under);
        }

        // Only the bottom edge has thickness, so the gradient shows as a single rule. Past the
        // 0.45 stop the brush holds LineSoft to the right end.
        return new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            BorderBrush = new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(1, 0, RelativeUnit.Relative),
                GradientStops =
                {
                    new GradientStop(Red, 0.0),
                    new GradientStop(LineSoft, 0.45),
                },
            },
            Padding = new Thickness(0, 0, 0, 12),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 12,
                Children = { Mark(40), text },
            },
        };
    }

    /// <summary>
    /// A meta plate: a blue, corner-cut ticket carrying a monospaced
    /// microlabel. Used for the FACES label in the header.
    /// </summary>
    public static Control Plate(string text)
    {
        // One-cell grid: the ticket path and the text overlap, with the text added second so it
        // paints on top.
        var grid = new Grid { VerticalAlignment = VerticalAlignment.Center };
        // Stretch.Fill scales the 80 by 20 ticket outline to whatever size the grid gives it, so
        // the cut corners follow the text's width plus margins.
        grid.Children.Add(new Path
        {
            Data = Geometry.Parse("M8 0 L72 0 L80 10 L72 20 L8 20 L0 10 Z"),
            Stretch = Stretch.Fill,
            Fill = Brush(Blue),
        });
        grid.Children.Add(new TextBlock
        {
            Text = text,
            FontFamily = new FontFamily("Cascadia Mono, Consolas, Courier New"),
            FontSize = 12,
            LetterSpacing = 2.6,
            Foreground = Brushes.White,
            Margin = new Thickness(14, 5, 11, 5),
        });
        return grid;
    }

    /// <summary>
    /// The faces mark: a pale head disc with blue and red shapes, a gold
    /// hexagon at its centre, and blue shoulders with a red collar, scaled to
    /// the given size.
    /// </summary>
    public static Control Mark(double size)
    {
        const string rosette = "M100 48 L126.4 21.6 L125 20.6 L121.2 18.3 L117.2 16.4 L115.3 15.7 " +
            "L100 31 L84.7 15.7 L82.8 16.4 L78.8 18.3 L75 20.6 L73.6 21.6 Z " +
            "M115.3 100.3 L117.2 99.6 L121.2 97.7 L125 95.4 L126.4 94.4 L100 68 L73.6 94.4 L75 95.4 " +
            "L78.8 97.7 L82.8 99.6 L84.7 100.3 L100 85 Z";
        const string card = "M57.7 73.3 L58.4 75.2 L60.3 79.2 L62.6 83 L63.6 84.4 L90 58 L63.6 31.6 " +
            "L62.6 33 L60.3 36.8 L58.4 40.8 L57.7 42.7 L73 58 Z M110 58 L136.4 84.4 L137.4 83 " +
            "L139.7 79.2 L141.6 75.2 L142.3 73.3 L127 58 L142.3 42.7 L141.6 40.8 L139.7 36.8 " +
            "L137.4 33 L136.4 31.6 Z";

        // Art is authored on a 200 by 200 canvas and scaled by the Viewbox below. Header's
        // Mark(40) draws it at 40/200 = 0.2 scale.
        var art = new Canvas { Width = 200, Height = 200 };
        art.Children.Add(new Ellipse
        {
            Width = 92, Height = 92, Fill = Brush(Color.Parse("#F4F7FC")),
        });
        // Children[0] is the disc just added. At left 54 with width 92 its centre lands at x 100,
        // the axis the other shapes are drawn around.
        Canvas.SetLeft(art.Children[0], 54);
        Canvas.SetTop(art.Children[0], 12);
        // Each shape added after the disc paints over it, in this order.
        art.Children.Add(Shape(rosette, Blue));
        art.Children.Add(Shape(card, Red));
        // Gold hexagon centred at (100, 58), inside the disc's span of y 12 to 104.
        art.Children.Add(Shape("M100 50 L106.9 54 L106.9 62 L100 66 L93.1 62 L93.1 54 Z", Gold));
        art.Children.Add(Shape(
            "M170.5 158.2 L168.7 153.7 L166.7 150 L163.7 145.7 L160.1 141.6 L155.9 137.7 L151.1 134.2 " +
            "L145.9 131 L140.2 128.2 L134.1 125.8 L127.3 123.6 L121.1 122.1 L115.9 121.2 L100 146 " +
            "L84.1 121.2 L79.3 122 L72.7 123.6 L66.3 125.6 L60.2 128 L54.6 130.8 L49.3 133.9 L44.6 137.4 " +
            "L40.4 141.1 L36.7 145.1 L33.7 149.3 L31.3 153.7 L29.5 158.2 L28.4 162.9 L28 168.2 L28.1 185.2 " +
            "L29 187.3 L30.2 188.6 L31.7 189.5 L34 190 L167.2 189.9 L169.3 189 L170.6 187.8 L171.5 186.3 " +
            "L172 184.6 L172 167.8 L171.6 162.9 Z",
            Blue));
        // Added after the shoulders so the red collar paints over the blue notch it shares with
        // them.
        art.Children.Add(Shape(
            "M85.5 121 L84.1 121.2 L100 146 L115.9 121.2 L114.5 121 Z",
            Red));
        // The Viewbox scales the fixed art uniformly to a square of the requested size.
        return new Viewbox { Width = size, Height = size, Child = art };
    }

    /// <summary>
    /// Filled, unstroked path from path-markup data.
    /// </summary>
    private static Path Shape(string data, Color fill)
    {
        return new Path { Data = Geometry.Parse(data), Fill = Brush(fill) };
    }

    /// <summary>
    /// A titled section: a Surface panel with a soft line, its title in the label ink above the
    /// content, stacked top to bottom.
    /// </summary>
    public static Control Card(string title, params Control[] children)
    {
        // Title first, then the caller's controls in the order given.
        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(new TextBlock
        {
            Text = title,
            FontSize = 13,
            FontWeight = FontWeight.SemiBold,
            Foreground = Brush(Label),
        });
        panel.Children.AddRange(children);
        // A soft-lined Surface panel with rounded corners holds the stack.
        return new Border
        {
            Background = Brush(Surface),
            BorderBrush = Brush(LineSoft),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(14, 12),
            Child = panel,
        };
    }

    /// <summary>Prose, selectable.</summary>
    public static SelectableTextBlock Body(string text = "") => new()
    {
        Text = text,
        TextWrapping = TextWrapping.Wrap,
    };

    /// <summary>The shared thin determinate rule: corporate blue on Surface 3.</summary>
    public static ProgressBar Bar() => new()
    {
        Minimum = 0,
        Maximum = 100,
        Height = 6,
        MinHeight = 6,
        CornerRadius = new CornerRadius(3),
        Foreground = Brush(BlueLight),
        Background = Brush(Surface3),
        IsVisible = false,
    };

    /// <summary>A button row laid out inline, for toolbars.</summary>
    public static StackPanel Inline(params Button[] buttons)
    {
        // Buttons are left-aligned in the order given, unlike a right-aligned dialog row.
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
        };
        row.Children.AddRange(buttons);
        return row;
    }

    /// <summary>Marks a button as the page's primary action.</summary>
    public static Button Primary(Button button)
    {
        // Changes the button passed in and returns that same instance, so it can wrap a new Button
        // inline where the button is declared.
        button.Background = Brush(Blue);
        button.Foreground = Brushes.White;
        return button;
    }
}
