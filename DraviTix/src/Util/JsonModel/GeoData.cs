/*
 * Models an address lookup response: meta holds the total count, and documents holds matches. Each
 * match may carry a road-name form in road_address and a lot-number form in address. Either object
 * is null when its key is null or absent, so callers must null-check both before reading fields.
 * All address parts, building numbers and postal codes are strings, which keeps leading zeros such
 * as in "03154".
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class GeoDataRoot
    {
        /// <summary>
        /// TotalCount is the count reported by the response. Documents may hold fewer entries, or
        /// be null, so iterate Documents rather than trusting the count.
        /// </summary>
        [JsonProperty("meta")]
        public GeoDataMeta Meta { get; set; }

        [JsonProperty("documents")]
        public List<GeoDataDocument> Documents { get; set; }
    }

    public class GeoDataMeta
    {
        [JsonProperty("total_count")]
        public int TotalCount { get; set; }
    }

    public class GeoDataDocument
    {
        [JsonProperty("road_address")]
        public GeoDataRoadAddress RoadAddress { get; set; }

        [JsonProperty("address")]
        public GeoDataAddress Address { get; set; }
    }

    public class GeoDataRoadAddress
    {
        [JsonProperty("address_name")]
        public string AddressName { get; set; }

        [JsonProperty("region_1depth_name")]
        public string Region1depthName { get; set; }

        [JsonProperty("region_2depth_name")]
        public string Region2depthName { get; set; }

        [JsonProperty("region_3depth_name")]
        public string Region3depthName { get; set; }

        [JsonProperty("road_name")]
        public string RoadName { get; set; }

        [JsonProperty("underground_yn")]
        public string UndergroundYn { get; set; }

        /// <summary>
        /// Building numbers are strings. SubBuildingNo can be an empty string when there is no sub
        /// number, so a join must skip it rather than add a trailing separator.
        /// </summary>
        [JsonProperty("main_building_no")]
        public string MainBuildingNo { get; set; }

        [JsonProperty("sub_building_no")]
        public string SubBuildingNo { get; set; }

        [JsonProperty("building_name")]
        public string BuildingName { get; set; }

        [JsonProperty("zone_no")]
        public string ZoneNo { get; set; }
    }

    public class GeoDataAddress
    {
        [JsonProperty("address_name")]
        public string AddressName { get; set; }

        [JsonProperty("region_1depth_name")]
        public string Region1depthName { get; set; }

        [JsonProperty("region_2depth_name")]
        public string Region2depthName { get; set; }

        [JsonProperty("region_3depth_name")]
        public string Region3depthName { get; set; }

        /// <summary>
        /// MountainYn, MainAddressNo and SubAddressNo stay as raw strings. Any numeric use needs a
        /// parse that tolerates empty values.
        /// </summary>
        [JsonProperty("mountain_yn")]
        public string MountainYn { get; set; }

        [JsonProperty("main_address_no")]
        public string MainAddressNo { get; set; }

        [JsonProperty("sub_address_no")]
        public string SubAddressNo { get; set; }

        [JsonProperty("zip_code")]
        public string ZipCode { get; set; }
    }
}
