using System.Data.Common;
using System.Globalization;
using System.Numerics;
using System.Reflection;
using IxreVia.Contracts;

namespace FMPlayerDb.Decode;

internal static partial class PlayerRowColumns
{
    /// <summary>The <see cref="PlayerRow"/> property of each name in <see cref="Names"/>, by name in any case.</summary>
    private static readonly Dictionary<string, PropertyInfo> Properties = Names
        .Select(name => typeof(PlayerRow).GetProperty(name))
        .OfType<PropertyInfo>()
        .ToDictionary(property => property.Name, StringComparer.OrdinalIgnoreCase);

    /// <summary>Whether <paramref name="column"/> is one of the players columns a <see cref="PlayerRow"/> carries.</summary>
    internal static bool IsRowColumn(string column) => Properties.ContainsKey(column);

    /// <summary>
    /// The read step: copies the current row of <paramref name="reader"/> into
    /// <paramref name="row"/>, each column into the property of its name. Columns that are not in
    /// <see cref="Names"/> are skipped. A NULL leaves a nullable property null and a plain one at
    /// its default; a whole number becomes a flag when the property is one (non-zero is true).
    /// </summary>
    internal static PlayerRow ReadRow(DbDataReader reader, PlayerRow row)
    {
        for (var i = 0; i < reader.FieldCount; i++)
        {
            if (!Properties.TryGetValue(reader.GetName(i), out var property))
                continue;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object? value = reader.IsDBNull(i) ? null : reader.GetValue(i);
            if (value is BigInteger big)
                value = (long)big;
            if (value is null)
            {
                property.SetValue(row, type.IsValueType && type == property.PropertyType ? Activator.CreateInstance(type) : null);
                continue;
            }
            property.SetValue(row, type == typeof(bool)
                ? Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }
        return row;
    }
}
