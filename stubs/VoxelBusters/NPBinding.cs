// Stand-in for the native plug-in's entry points: NPBinding (the billing, game services and cloud services
// instances) and NPSettings (the settings asset; here the host registers the store's products at start).
namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static Billing Billing { get; private set; } = new Billing();

        public static GameServices GameServices { get; private set; } = new GameServices();

        public static CloudServices CloudServices { get; private set; } = new CloudServices();

        // Called by EngineHost.Reset(): fresh instances (signed out), no purchases, unpaid, no event handlers.
        internal static void Reset()
        {
            Billing.Reset();
            CloudServices.Reset();
            Billing = new Billing();
            GameServices = new GameServices();
            CloudServices = new CloudServices();
        }
    }

    public static class NPSettings
    {
        public static BillingSettings Billing { get; } = new BillingSettings();
    }

    public class BillingSettings
    {
        public BillingProduct[] Products { get; set; } = new BillingProduct[0];
    }
}
