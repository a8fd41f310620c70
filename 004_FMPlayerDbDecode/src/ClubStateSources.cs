/*
 * Defines two fixed string labels, "shipped" and "save", for club-state sources.
 */
namespace FMPlayerDb.Decode {
    public static class ClubStateSources {
        public const string Shipped = "shipped";
        public const string Save = "save";
    }
}
