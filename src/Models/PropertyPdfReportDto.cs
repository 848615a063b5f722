/*
 * Holds property report data; each instance starts with a fresh Guid, an empty Rml list and empty
 * strings, never null.
 */
using System;
using System.Collections.Generic;

namespace WeldeVik.Models
{
    
    public class PropertyPdfReportDto
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public List<string> Rml { get; set; } = new List<string>();
        public string PropertyNameAndSector { get; set; } = "";
        public string StreetAddress { get; set; } = "";

        public string Parcel { get; set; } = "";
    }
}
