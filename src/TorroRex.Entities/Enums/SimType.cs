namespace TorroRex.Entities.Enums
{
    public enum SimType
    {
        Value,
        Physical,
        HasValue,
        ESim,
        PRIMARY,
        NewSIM,
        Prepaid,
        Blue,

        // The code names each of the two kinds of SIM in several ways: every name is the same kind.
        Sim = Physical,
        Physic = Physical,
        Regular = Physical,
        PSIM = Physical,
        Psim = Physical,
        pSIM = Physical,
        physical = Physical,
        Esim = ESim,
        ESIM = ESim,
        EMBEDDED = ESim,
        eSIM = ESim,
        eSim = ESim
    }
}
