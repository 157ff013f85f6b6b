namespace TorroRex.Entities.StaticTypes { public static class ZZDummyTorroRexEntitiesStaticTypes { } }
