namespace MelneTia.Objects
{
    /// <summary>
    /// Two horizontal slide directions; RightToLeft is the default zero value.
    /// </summary>
    public enum PenguinSlideDirection { RightToLeft, LeftToRight };
}
