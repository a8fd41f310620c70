// Stand-in for the game: writes the numbered sections and tagged tables of its file bodies, as
// FMDatabase.TaggedSections reads them.
using System.Buffers.Binary;
using System.Text;

namespace GameStandIn;

/// <summary>Writes a body of numbered sections; a section's payload may be a table of tagged fields.</summary>
public sealed class SectionWriter
{
    private readonly MemoryStream _body = new();

    public SectionWriter Section(uint number, ReadOnlySpan<byte> payload)
    {
        Span<byte> head = stackalloc byte[8];
        BinaryPrimitives.WriteUInt32LittleEndian(head, number);
        BinaryPrimitives.WriteUInt32LittleEndian(head[4..], (uint)payload.Length);
        _body.Write(head);
        _body.Write(payload);
        return this;
    }

    /// <summary>The body's length so far: where the next section's header starts.</summary>
    public long Length => _body.Length;

    public byte[] ToArray() => _body.ToArray();

    /// <summary>A table row: its fields, tag and value, in order.</summary>
    public static IReadOnlyList<(string Tag, object Value)> Row(params (string Tag, object Value)[] fields) => fields;

    /// <summary>A table payload; each value is a long (8 bytes), a string (UTF-8) or bytes as they are.</summary>
    public static byte[] Table(IEnumerable<IReadOnlyList<(string Tag, object Value)>> rows)
    {
        var table = new MemoryStream();
        var writer = new BinaryWriter(table);
        var list = rows.ToList();
        writer.Write((uint)list.Count);
        foreach (var row in list)
        {
            writer.Write((ushort)row.Count);
            foreach (var (tag, value) in row)
            {
                writer.Write(Encoding.ASCII.GetBytes(tag));
                byte[] bytes = value switch
                {
                    string text => Encoding.UTF8.GetBytes(text),
                    byte[] raw => raw,
                    _ => BitConverter.GetBytes(Convert.ToInt64(value)),
                };
                writer.Write((uint)bytes.Length);
                writer.Write(bytes);
            }
        }
        writer.Flush();
        return table.ToArray();
    }
}
