namespace TorroRex.Common.Helpers { public static class ZZDummyHelpers { } }
