// Stand-in: the IxreVia faces server, the maker's face renderer, which is not rebuilt here. It answers
// a face request with a tiny PNG, one colour, made from the fields the request carries, so the tray's
// own fetching and caching code can run with no network. It refuses any token but one the account
// site issued with a faces entitlement that still runs.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace Backroom;

/// <summary>The faces server's one endpoint, <c>POST /faces/draw</c>.</summary>
/// <param name="accounts">The account site that issued the tokens it is shown.</param>
public sealed class FacesSite(AccountSite accounts)
{
    private const int Side = 8;

    internal void Map(WebApplication app)
    {
        app.MapPost("/faces/draw", (HttpRequest request, DrawRequest body) =>
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.Ordinal) || !accounts.HasFaces(header["Bearer ".Length..]))
            {
                return Results.Text("this account has no faces", statusCode: 403);
            }

            if (body.Player is not { } player)
            {
                return Results.Text("no player", statusCode: 400);
            }

            // The colour stands for the face: skin, hair and eyes set the channels, and the uid,
            // holder, career and season shift them, so each request's own fields show.
            var seed = HashCode.Combine(player.UniqueId, player.HolderOrdinal, body.Career, body.Season);
            var colour = new[]
            {
                (byte)((player.SkinTone ?? 0) * 37 + seed),
                (byte)((player.HairColour ?? 0) * 53 + (seed >> 8)),
                (byte)((player.EyeColour ?? 0) * 71 + (seed >> 16)),
            };
            return Results.Bytes(Png(colour), "image/png");
        });
    }

    /// <summary>An 8×8 PNG of one RGB colour: signature, IHDR, one zlib IDAT, IEND.</summary>
    private static byte[] Png(byte[] colour)
    {
        var raw = new MemoryStream();
        for (var row = 0; row < Side; row++)
        {
            raw.WriteByte(0); // filter: none
            for (var column = 0; column < Side; column++)
            {
                raw.Write(colour);
            }
        }

        var packed = new MemoryStream();
        using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, leaveOpen: true))
        {
            raw.WriteTo(zlib);
        }

        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, Side);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Side);
        header[8] = 8; // bits per channel
        header[9] = 2; // RGB

        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        Span<byte> number = stackalloc byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        png.Write(typed);
        BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typed));
        png.Write(number);
    }

    /// <summary>The CRC-32 PNG chunks end with (polynomial 0xEDB88320).</summary>
    private static uint Crc32(byte[] bytes)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            crc ^= b;
            for (var bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
        }

        return ~crc;
    }

    internal sealed record DrawRequest(string? Career, int Season, bool ChangingLooks, DrawPlayer? Player);

    internal sealed record DrawPlayer(long UniqueId, int HolderOrdinal, int? SkinTone, int? HairColour, int? EyeColour);
}
