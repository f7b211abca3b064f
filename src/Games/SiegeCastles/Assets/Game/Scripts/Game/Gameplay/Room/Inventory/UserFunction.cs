namespace SiegeCastles
{
    public enum UserFunction
    {
        None = 0,
        DragFromInventory,
        DragFromCastle,
    }
}
