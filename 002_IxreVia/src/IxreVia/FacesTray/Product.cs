namespace IxreVia.FacesTray;

/// <summary>Brand identity.</summary>
static class Product
{
    public const string Name = "TalneRo";
    /// <summary>Velopack package id: the installer/update feed id.</summary>
    public const string PackId = "TalneRo";
    public const string Website = "https://www.ixrevia.example/faces";

    /// <summary>Per-user data folder, kept apart from other apps on the machine.</summary>
    public static string DataFolder { get; } = System.IO.Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "IxreVia", "faces-app");

    /// <summary>Folder the career files are copied into.</summary>
    public static string CareersFolder => System.IO.Path.Combine(DataFolder, "careers");

    public static string Version =>
        typeof(Product).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";
}
