/// <summary>
/// What PoolCtrl hands out.
/// </summary>
public enum EntityType
{
    Block,
    BlockPlaceholder,
    Digit,
    Point
}
