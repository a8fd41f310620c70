using System.Buffers.Binary;
using System.Text;
using FMDatabase.Save;
using IxreVia.Contracts.Import;

namespace FMDatabase;

/// <summary>Reads a save's header, laid out as <see cref="SaveContainer"/> says, without its body.</summary>
public static class SaveHeaderReader
{
    /// <returns>The header, or null while the file is unreadable, no save or not yet whole.</returns>
    public static SaveHeader? TryRead(string path)
    {
        try
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            var prefix = new byte[SaveContainer.PrefixLength];
            if (stream.ReadAtLeast(prefix, prefix.Length, throwOnEndOfStream: false) < prefix.Length) return null;
            if (!IsWhole(prefix, stream.Length, out int headerLength)) return null;
            var fields = new byte[headerLength];
            stream.ReadExactly(fields);
            return Parse(fields);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentOutOfRangeException or IndexOutOfRangeException)
        {
            return null;
        }
    }

    /// <summary>True when the prefix is a save's and the file's length is all that it announces.</summary>
    internal static bool IsWhole(ReadOnlySpan<byte> prefix, long fileLength, out int headerLength)
    {
        headerLength = (int)Math.Min(BinaryPrimitives.ReadUInt32LittleEndian(prefix[4..]), int.MaxValue);
        ulong bodyLength = BinaryPrimitives.ReadUInt64LittleEndian(prefix[8..]);
        return BinaryPrimitives.ReadUInt32LittleEndian(prefix) == SaveContainer.Magic
            && bodyLength <= long.MaxValue
            && (ulong)fileLength == (ulong)SaveContainer.PrefixLength + (ulong)headerLength + bodyLength;
    }

    /// <returns>The header, or null when its date is no date.</returns>
    /// <exception cref="ArgumentOutOfRangeException">The fields run past their length.</exception>
    private static SaveHeader? Parse(ReadOnlySpan<byte> fields)
    {
        uint careerId = BinaryPrimitives.ReadUInt32LittleEndian(fields);
        if (FmDate.Decode(BinaryPrimitives.ReadUInt32LittleEndian(fields[4..]), 1900, 2200) is not { } date) return null;
        int count = fields[8], at = 9;
        var humans = new List<SaveHuman>(count);
        for (int i = 0; i < count; i++)
        {
            uint clubId = BinaryPrimitives.ReadUInt32LittleEndian(fields[at..]);
            at += 4;
            string manager = Text(fields, ref at) ?? "";
            humans.Add(new SaveHuman(clubId, manager, Text(fields, ref at)));
        }
        return new SaveHeader(careerId, date, humans);
    }

    private static string? Text(ReadOnlySpan<byte> fields, ref int at)
    {
        int length = BinaryPrimitives.ReadUInt16LittleEndian(fields[at..]);
        at += 2;
        if (length == ushort.MaxValue) return null;
        string text = Encoding.UTF8.GetString(fields.Slice(at, length));
        at += length;
        return text;
    }
}
