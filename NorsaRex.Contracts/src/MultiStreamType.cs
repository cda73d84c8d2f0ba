/*
 * Five stream kinds numbered 0 to 4; None is also the enum's default value.
 */
namespace NorsaRex.Contracts
{
    public enum MultiStreamType
    {
        None = 0,

        PlanA = 1,

        PlanB = 2,

        Unified = 3,

        NullCipher = 4
    }
}
