namespace TorroRex.Entities.Enums
{
    public enum SimType
    {
        Value,
        Physical,
        HasValue,
        ESim,
        Esim,
        Physic,
        Regular,
        ESIM,
        PSIM,
        EMBEDDED,
        PRIMARY,
        Psim,
        NewSIM,
        Sim,
        Prepaid,
        Blue,
        physical,
        eSIM,
        eSim,
        pSIM
    }
}
