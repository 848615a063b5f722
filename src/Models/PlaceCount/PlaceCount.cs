/*
 * A count tagged with a FIPS code and label, and a request naming a state and a list of sector
 * ids.
 */
using System.Collections.Generic;

namespace WeldeVik.Models.PlaceCount
{
    public class PlaceCount
    {
        public int Value { get; set; }

        public string Fips { get; set; }

        public string FipsLabel { get; set; }
    }

    public class PlaceCountReq
    {
        public string State { get; set; }

        public List<string> SectorId { get; set; }
    }
}
