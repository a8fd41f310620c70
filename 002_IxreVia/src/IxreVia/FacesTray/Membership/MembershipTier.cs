namespace IxreVia.FacesTray.Membership;

/// <summary>
/// The tiers an IxreVia account can hold. Normal and Heavy are paid memberships, whose session token
/// carries a <c>faces_until</c> date; Admin is named in the token's <c>tier</c> claim and never runs
/// out. SessionClaimsReader reads both from the token.
/// </summary>
public enum MembershipTier
{
    Normal,
    Heavy,
    Admin,
}
