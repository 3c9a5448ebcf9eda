/*
 * Models a keyword place search response: a documents list of places and a meta block for paging.
 * Paging comes from is_end and pageable_count, and same_name reports how the query keyword was
 * split into a region. Coordinates x and y, distance and ids all arrive as strings.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class KeywordData
    {
        [JsonProperty("documents")]
        public List<KeywordDataDocument> Documents { get; set; }

        [JsonProperty("meta")]
        public KeywordDataMeta Meta { get; set; }
    }

    public class KeywordDataMeta
    {
        /// <summary>
        /// IsEnd tells a caller looping over pages when to stop. A missing key leaves false, which
        /// would never end such a loop on its own.
        /// </summary>
        [JsonProperty("is_end")]
        public bool IsEnd { get; set; }

        [JsonProperty("pageable_count")]
        public int PageableCount { get; set; }

        [JsonProperty("same_name")]
        public KeywordDataSameName SameName { get; set; }

        [JsonProperty("total_count")]
        public int TotalCount { get; set; }
    }

    public class KeywordDataSameName
    {
        [JsonProperty("keyword")]
        public string Keyword { get; set; }

        /// <summary>
        /// Region is List&lt;object&gt;, so each element is whatever JSON value arrived and must be
        /// type-checked.
        /// </summary>
        [JsonProperty("region")]
        public List<object> Region { get; set; }

        [JsonProperty("selected_region")]
        public string SelectedRegion { get; set; }
    }

    public class KeywordDataDocument
    {
        [JsonProperty("address_name")]
        public string AddressName { get; set; }

        [JsonProperty("category_group_code")]
        public string CategoryGroupCode { get; set; }

        [JsonProperty("category_group_name")]
        public string CategoryGroupName { get; set; }

        [JsonProperty("category_name")]
        public string CategoryName { get; set; }

        [JsonProperty("distance")]
        public string Distance { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("place_name")]
        public string PlaceName { get; set; }

        [JsonProperty("place_url")]
        public string PlaceUrl { get; set; }

        [JsonProperty("road_address_name")]
        public string RoadAddressName { get; set; }

        /// <summary>
        /// X and Y are coordinate text, not numbers. Parse them with an invariant culture so a
        /// decimal point is read correctly, e.g. "127.10" must become 127.1 regardless of locale.
        /// </summary>
        [JsonProperty("x")]
        public string X { get; set; }

        [JsonProperty("y")]
        public string Y { get; set; }
    }
}
