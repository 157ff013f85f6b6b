namespace TorroRex.Entities.API.Models.Mobile.StoreModels { public static class ZZDummyTorroRexEntitiesAPIModelsMobileStoreModels { } }
