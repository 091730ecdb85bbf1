//拖拽结束时的合成状态
public enum TuoLuoState
{
    /// <summary>
    /// Members take ints 0 to 6 in this order, with START as 0.
    /// </summary>
    START,
    NULL,
    MERGE,
    DELETE,
    MAX,
    EXCHANGE,
    FIRE
}
