/// <summary>
/// Enums for illumination reach and light kinds, both defaulting to first.
/// </summary>
public enum IlluminationType
{
    OpponentOnly,
    BothSides
}

public enum LightType
{
    SpotLight,
    FloodLight,
    InvisibleLight
}
