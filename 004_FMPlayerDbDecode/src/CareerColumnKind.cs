/*
 * Gives each career column's value type a fixed integer code: 0 integer, 1 real, 2 text.
 */
namespace FMPlayerDb.Decode {
    public enum CareerColumnKind : int {
        Int = 0,
        Real = 1,
        Text = 2,
    }
}
