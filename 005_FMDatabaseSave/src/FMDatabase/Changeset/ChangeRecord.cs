namespace FMDatabase.Changeset;

/// <summary>The kind of a journaled value.</summary>
public enum TypedValueKind
{
    Integer,
    Text,
}

/// <summary>A journaled value: an integer, or text with no number.</summary>
public readonly record struct TypedValue(TypedValueKind Kind, long Number, string? Text = null);

/// <summary>
/// One change the game journaled for a person during play: section 4 of a save (see <see cref="Save.SaveContainer"/>),
/// rows of Juid the person's unique id, Jset 1 when that id is settled, Jprp the property's tag (Pdob, Pfna…) and
/// Jval the new value, an integer (a date a count of days since 1900, a name a name-table id) or text.
/// </summary>
public sealed record ChangeRecord(uint UniqueId, bool UniqueIdSettled, string Property, TypedValue NewValue)
{
    public static IReadOnlyList<ChangeRecord> Read(MappedFile save) => [.. DatabaseTables.Read(save, 4)
        .Where(row => row.Int("Juid") is not null && row.Text("Jprp") is not null && row.Fields.ContainsKey("Jval"))
        .Select(row => new ChangeRecord((uint)row.Int("Juid")!.Value, row.Int("Jset") == 1, row.Text("Jprp")!,
            row.Fields["Jval"].Length == 8 ? new TypedValue(TypedValueKind.Integer, row.Int("Jval")!.Value) : new TypedValue(TypedValueKind.Text, 0, row.Text("Jval"))))];
}
