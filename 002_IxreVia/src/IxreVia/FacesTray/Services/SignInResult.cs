/*
 * Holds the outcome of a sign-in attempt: success, a message and a flag.
 */
namespace IxreVia.FacesTray.Services;

/// <summary>
/// Replaced is false unless a caller sets it.
/// </summary>
public sealed record SignInResult(bool SignedIn, string Message, bool Replaced = false);
