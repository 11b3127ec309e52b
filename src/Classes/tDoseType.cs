namespace DosiBase.Classes
{
    /// <summary>
    /// The element type of Program.DoseType; nothing reads a member of it.
    /// </summary>
    public class tDoseType
    {
    }
}
