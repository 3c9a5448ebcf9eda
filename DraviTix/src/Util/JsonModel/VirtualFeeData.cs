/*
 * Maps a fee estimate response from JSON. Key prefixes match the property types: s for string, n
 * for int, d for double and dt for DateTime, with Flag as a plain int beside its string form
 * sFlag. It carries a basic fee, a distance, a distance-based fee, a set of weight factors,
 * surcharges and one fee per vehicle type.
 */
using Newtonsoft.Json;
using System;

namespace DraviTix.Util.JsonModel
{
    public class VirtualFeeData
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        /// <summary>
        /// Newtonsoft parses dtTime into a DateTime; a value it cannot read as a date fails
        /// deserialization.
        /// </summary>
        [JsonProperty("dtTime")]
        public DateTime DtTime { get; set; }

        [JsonProperty("nBasicFee")]
        public int NBasicFee { get; set; }

        [JsonProperty("dDist")]
        public double DDist { get; set; }

        [JsonProperty("nAutoFeeByDist")]
        public int NAutoFeeByDist { get; set; }

        [JsonProperty("Flag")]
        public int Flag { get; set; }

        [JsonProperty("sFlag")]
        public string SFlag { get; set; }

        [JsonProperty("dEnvFeeWeight")]
        public double DEnvFeeWeight { get; set; }

        [JsonProperty("dHolidayFeeWeight")]
        public double DHolidayFeeWeight { get; set; }

        [JsonProperty("dJoJoFeeWeight")]
        public double DJoJoFeeWeight { get; set; }

        [JsonProperty("dNightFeeWeight")]
        public double DNightFeeWeight { get; set; }

        [JsonProperty("dReturnFeeWeight")]
        public double DReturnFeeWeight { get; set; }

        [JsonProperty("dFastFeeWeight")]
        public double DFastFeeWeight { get; set; }

        [JsonProperty("nOverLoadPlusFee")]
        public int NOverLoadPlusFee { get; set; }

        [JsonProperty("nAutoPlusFee")]
        public int NAutoPlusFee { get; set; }

        /// <summary>
        /// The per-vehicle fees cover Auto, Damas, Labo and Van from CarType, plus a 1t truck,
        /// whose property keeps the N prefix so the identifier does not start with a digit.
        /// </summary>
        [JsonProperty("nAutoFee")]
        public int NAutoFee { get; set; }

        [JsonProperty("nDamasFee")]
        public int NDamasFee { get; set; }

        [JsonProperty("nLaboFee")]
        public int NLaboFee { get; set; }

        [JsonProperty("nVanFee")]
        public int NVanFee { get; set; }

        [JsonProperty("n1tTruckFee")]
        public int N1tTruckFee { get; set; }
    }
}
