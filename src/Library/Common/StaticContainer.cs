/*
 * Keeps one persistent object that owns the game's service components and exposes them through
 * static properties, so any script can reach them without a scene reference. Awake decides which
 * instance survives. The first instance publishes its components and is kept across scene loads,
 * while any later copy marks itself redundant and destroys its own object. The first instance's Start
 * subscribes to sign-in and purchase events, which reach two empty hooks that subclasses override.
 */
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.L10n;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Common
{
    /// <summary>
    /// Singleton for provide static fields and methods.
    /// </summary>
    [RequireComponent(typeof(MusicPlayer))]
    [RequireComponent(typeof(SoundPlayer))]
    [RequireComponent(typeof(ServicesHelper))]
    [RequireComponent(typeof(SavingHelper))]
    [RequireComponent(typeof(AdsHelper))]
    [RequireComponent(typeof(PremPurchaseHelper))]
    [RequireComponent(typeof(LocaleHelper))]
    [RequireComponent(typeof(DataHelper))]
    [RequireComponent(typeof(ThreadHelper))]
    [RequireComponent(typeof(SceneData))]
    public class StaticContainer : MonoBehaviour
    {
        /// <summary>
        /// The surviving instance is set only in the first Awake, so the static properties always
        /// point at its components.
        /// </summary>
        private static StaticContainer _instance;

        // Components
        public static MusicPlayer MusicPlayer { get; private set; }
        public static SoundPlayer SoundPlayer { get; private set; }
        public static ServicesHelper ServicesHelper { get; private set; }
        public static SavingHelper SavingHelper { get; private set; }
        public static PremPurchaseHelper PremPurchaseHelper { get; private set; }
        public static AdsHelper AdsHelper { get; private set; }
        public static LocaleHelper LocaleHelper { get; private set; }
        public static DataHelper DataHelper { get; private set; }
        public static ThreadHelper ThreadHelper { get; private set; }
        public static SceneData SceneData { get; private set; }

        /// <summary>
        /// Unity does not fix the Awake order between objects, so other scripts can only count on
        /// the static properties from their own Start onward.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                // Subclasses can check this flag and skip their own setup on a copy that is about
                // to be destroyed.
                Redundant = true;
                Destroy(gameObject);
            }
            else
            {
                Redundant = false;
                _instance = this;

                MusicPlayer = GetComponent<MusicPlayer>();
                SoundPlayer = GetComponent<SoundPlayer>();
                ServicesHelper = GetComponent<ServicesHelper>();
                SavingHelper = GetComponent<SavingHelper>();
                PremPurchaseHelper = GetComponent<PremPurchaseHelper>();
                AdsHelper = GetComponent<AdsHelper>();
                LocaleHelper = GetComponent<LocaleHelper>();
                DataHelper = GetComponent<DataHelper>();
                ThreadHelper = GetComponent<ThreadHelper>();
                SceneData = GetComponent<SceneData>();

                // Keeps the object, and with it every required component, alive when a new scene
                // loads, so the static properties never point at destroyed components.
                DontDestroyOnLoad(gameObject);
            }
        }

        protected bool Redundant { get; set; }

        protected virtual void Start()
        {
            if (Redundant) return;
            ServicesHelper.OnSignInChanged += OnSignedChanged;
            PremPurchaseHelper.OnApplyPurchase += OnApplyPurchase;
        }

        protected virtual void OnApplyPurchase(string sku)
        {
        }

        protected virtual void OnSignedChanged(bool signed)
        {
        }
    }
}
