namespace TorroRex.Entities.DTOs { public static class ZZDummyTorroRexEntitiesDTOs { } }
