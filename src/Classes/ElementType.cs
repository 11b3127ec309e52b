/*
 * Five element kinds; None comes first, so it is the default value.
 */
namespace DosiBase.Classes
{
    public enum ElementType
    {
        None,
        Hp1000,
        Hp0300,
        Hp0007,
        Hn
    }
}
