namespace IxreVia.Contracts;

/// <summary>The columns of the player projection table.</summary>
public static class PlayerProjectionColumns
{
    /// <summary>The projection's column holding the highest projected value of a player column.</summary>
    public static string Max(string column) => column + "Max";
}
