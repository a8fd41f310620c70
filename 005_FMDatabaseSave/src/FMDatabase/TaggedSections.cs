using System.Buffers.Binary;
using System.Text;

namespace FMDatabase;

/// <summary>
/// The one framing inside the game's file bodies, shared by every reader.
/// <para>A body is numbered sections, one after another to its end: u32 number, u32 payload length,
/// then the payload. A number that comes twice keeps its first section.</para>
/// <para>A table is a payload of u32 row count, then per row a u16 field count and per field the 4
/// ASCII bytes of its tag (Pdob, Cexr…), a u32 value length and the value. An integer value is 8
/// bytes, little-endian and signed; a text value is UTF-8.</para>
/// <para>No caller fixes this framing, so it is the plainest one that serves them.</para>
/// </summary>
public static class TaggedSections
{
    /// <summary>Where each section's payload lies, from <paramref name="start"/> to the end of <paramref name="data"/>.</summary>
    /// <exception cref="InvalidDataException">A section runs past the end.</exception>
    public static IReadOnlyDictionary<uint, (long Start, int Length)> Index(MappedFile data, long start = 0)
    {
        var sections = new Dictionary<uint, (long Start, int Length)>();
        for (long at = start; at < data.Length;)
        {
            if (data.Length - at < 8) throw new InvalidDataException($"A section header at {at} runs past the end.");
            uint number = data.U32(at), length = data.U32(at + 4);
            if (length > data.Length - at - 8) throw new InvalidDataException($"Section {number} runs past the end.");
            sections.TryAdd(number, (at + 8, (int)length));
            at += 8 + length;
        }
        return sections;
    }

    /// <summary>The rows of a table payload.</summary>
    /// <exception cref="InvalidDataException">The table runs past its payload.</exception>
    public static IReadOnlyList<TaggedRow> Table(ReadOnlySpan<byte> payload)
    {
        int at = 0;
        uint count = U32(payload, ref at);
        var rows = new List<TaggedRow>();
        for (uint row = 0; row < count; row++)
        {
            var fields = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            int fieldCount = BinaryPrimitives.ReadUInt16LittleEndian(Take(payload, ref at, 2));
            for (int field = 0; field < fieldCount; field++)
            {
                string tag = Encoding.ASCII.GetString(Take(payload, ref at, 4));
                uint length = U32(payload, ref at);
                if (length > int.MaxValue) throw new InvalidDataException($"Field {tag} runs past the table.");
                fields[tag] = Take(payload, ref at, (int)length).ToArray();
            }
            rows.Add(new TaggedRow(fields));
        }
        return rows;
    }

    private static uint U32(ReadOnlySpan<byte> payload, ref int at) => BinaryPrimitives.ReadUInt32LittleEndian(Take(payload, ref at, 4));

    private static ReadOnlySpan<byte> Take(ReadOnlySpan<byte> payload, ref int at, int length)
    {
        if (length > payload.Length - at) throw new InvalidDataException("A table runs past its payload.");
        var bytes = payload.Slice(at, length);
        at += length;
        return bytes;
    }
}

/// <summary>One row of a table: its values by field tag.</summary>
public sealed class TaggedRow(IReadOnlyDictionary<string, byte[]> fields)
{
    public IReadOnlyDictionary<string, byte[]> Fields { get; } = fields;

    /// <returns>The integer under <paramref name="tag"/>, or null when the row has none.</returns>
    /// <exception cref="InvalidDataException">The value is not 8 bytes.</exception>
    public long? Int(string tag) => Fields.TryGetValue(tag, out var value)
        ? value.Length == 8 ? BinaryPrimitives.ReadInt64LittleEndian(value) : throw new InvalidDataException($"Field {tag} is not an integer.")
        : null;

    /// <returns>The text under <paramref name="tag"/>, or null when the row has none.</returns>
    public string? Text(string tag) => Fields.TryGetValue(tag, out var value) ? Encoding.UTF8.GetString(value) : null;
}
