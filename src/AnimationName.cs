/// <summary>
/// Named animation values, with None first as the enum's default.
/// </summary>
public enum AnimationName
{
    None,
    Idle,
    Walk,
    Hide,
    Attack,
    Surprised
}
