namespace FMTools.Development;

/// <summary>
/// The facts a development score is worked out from. Abilities are on the 0-200 scale, the two
/// personality values on the 1-20 attribute scale; a fact the file lacks is zero.
/// </summary>
public readonly record struct DevelopmentInputs(int Age, int CurrentAbility, int PotentialAbility,
    int Professionalism, int Ambition);
