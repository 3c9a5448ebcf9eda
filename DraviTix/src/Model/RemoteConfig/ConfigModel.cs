/*
 * Maps two remote-config rate values from JSON; a missing key leaves its rate at 0.
 */
using Newtonsoft.Json;

namespace DraviTix.Model.RemoteConfig
{
    public class ConfigModel
    {
        [JsonProperty("rate_charge_normal")]
        public double RateChargeNormal { get; set; }

        [JsonProperty("rate_charge_truckvan")]
        public double RateChargeTruckVan { get; set; }
    }
}
