using DraviTix.Model.RemoteConfig;
using Newtonsoft.Json.Linq;

namespace DraviTix.Configuration
{
    /// <summary>
    /// Holds the four Remote Config values (app_urls, app_config, app_version, app_notice).
    /// RemoteConfigCompleteListener updates them once the fetch completes.
    /// </summary>
    public class ConfigManager
    {
        public UrlConfig MyUrl { get; } = new UrlConfig();
        public RateConfig MyConfig { get; } = new RateConfig();
        public VersionConfig MyVersion { get; } = new VersionConfig();
        public NoticeConfig MyNotice { get; } = new NoticeConfig();
    }

    /// <summary>
    /// Server addresses. Starts from settings remote_config.app_urls; Update overwrites each
    /// address the fetched model has.
    /// </summary>
    public class UrlConfig : UrlModel
    {
        /// <summary>
        /// Base of the company REST API (/Synetec/...). Remote Config does not carry it.
        /// </summary>
        public string JalmenexNetwork { get; private set; }

        public UrlConfig()
        {
            var urls = SettingsFile.Section("remote_config")?["app_urls"];
            if (urls != null)
            {
                Update(urls.ToObject<UrlModel>());
                JalmenexNetwork = (string)urls["jalmenex_network"];
            }
        }

        public void Update(UrlModel model)
        {
            KoreaNetwork = model.KoreaNetwork ?? KoreaNetwork;
            WooriNetwork = model.WooriNetwork ?? WooriNetwork;
            SignalRHub = model.SignalRHub ?? SignalRHub;
            DbMapping = model.DbMapping ?? DbMapping;
            IamportToken = model.IamportToken ?? IamportToken;
            CargoFee = model.CargoFee ?? CargoFee;
            CallRider = model.CallRider ?? CallRider;
        }
    }

    /// <summary>
    /// Fee rates, by which the fee is multiplied; 1.0 (the fee unchanged) until Remote Config
    /// gives others. A rate of 0 (key missing) is not taken.
    /// </summary>
    public class RateConfig : ConfigModel
    {
        public RateConfig()
        {
            RateChargeNormal = 1.0;
            RateChargeTruckVan = 1.0;
        }

        public void Update(ConfigModel model)
        {
            if (model.RateChargeNormal > 0) RateChargeNormal = model.RateChargeNormal;
            if (model.RateChargeTruckVan > 0) RateChargeTruckVan = model.RateChargeTruckVan;
        }
    }

    /// <summary>
    /// Minimum and store versions of the platform; null until Remote Config gives them.
    /// </summary>
    public class VersionConfig : VersionModel
    {
        public void Update(VersionModel model)
        {
            if (model == null) return;
            MinimumBuild = model.MinimumBuild ?? MinimumBuild;
            MinimumVersion = model.MinimumVersion ?? MinimumVersion;
            StoreBuild = model.StoreBuild ?? StoreBuild;
            StoreVersion = model.StoreVersion ?? StoreVersion;
        }
    }

    /// <summary>
    /// The notice shown at start; null until Remote Config gives it.
    /// </summary>
    public class NoticeConfig : NoticeModel
    {
        public void Update(NoticeModel model)
        {
            Title = model.Title ?? Title;
            Content = model.Content ?? Content;
        }
    }
}
