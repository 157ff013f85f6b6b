namespace TorroRex.Entities.API.Models.PrirenoJunior
{
    public class JuniorPopupRspDto
    {
    }
}
